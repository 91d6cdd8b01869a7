using System;
using System.Collections;
using System.Linq;
using Realms;
using Unisave.Facets;
using UnityEngine;


public class UnisaveMigration : MonoBehaviour
{
    private bool started = false;

    private void Update()
    {
        if (!started && Input.GetKeyDown(KeyCode.U))
        {
            // The flag is set before the coroutine starts, so a second press of U cannot start a
            // parallel run. It is never reset, so migration runs at most once per component
            // lifetime.
            started = true;          // ← flag first
            MigrateFunction();
        }
    }

    public void MigrateFunction()
    {
        StartCoroutine(MigrateCoroutine());
    }

    private IEnumerator MigrateCoroutine()
    {
        Realm realm = InspecRealm.instance.CurrentRealm;

        Debug.Log("Count is " + realm.All<InstrumentObject>().ToList().Count);

        // ToList fixes the set of groups at this point, so the loop walks a plain list rather than
        // live query results.
        var userGroups = realm.All<UserGroup>().ToList();

        foreach (var group in userGroups)
        {
            bool groupCallComplete = false;

            // The entity is built before the call, so the facet lambda captures the converted
            // value rather than the Realm object.
            var groupEntity = group.ToEntity();
            FacetClient.CallFacet<FacetSync, UserGroupEntity>(this, f => f.SyncUserGroup(groupEntity))
                .Then((result) =>
                {
                    groupCallComplete = true;
                })
            ;

            // Each loop waits here until the call's callback sets the flag. Records are therefore
            // sent strictly one at a time and in order, and each section finishes before the next
            // section begins.
            yield return new WaitUntil(() => groupCallComplete);
        }

        // Test Gear Sets
        var testGearSets = realm.All<ClientTestGearSetObject>().ToList();

        foreach (var group in testGearSets)
        {
            bool groupComplete = false;

            var groupEntity = group.ToEntity();
            FacetClient.CallFacet<FacetSync, ClientTestGearSetEntity>(this, f => f.SyncTestGearSet(groupEntity))
                .Then((result) =>
                {
                    groupComplete = true;
                })
            ;

            yield return new WaitUntil(() => groupComplete);
        }

        // Equipment Code Objects
        var equipmentCodeObjects = realm.All<EquipmentCodeObjects>().ToList();

        foreach (var group in equipmentCodeObjects)
        {
            bool groupComplete = false;

            var groupEntity = group.ToEntity();
            FacetClient.CallFacet<FacetSync, EquipmentCodeEntity>(this, f => f.SyncEquipmentCode(groupEntity))
                .Then((result) =>
                {
                    groupComplete = true;
                })
            ;

            yield return new WaitUntil(() => groupComplete);
        }

        // Project Objects
        var projectObjects = realm.All<ProjectObject>().ToList();

        foreach (var group in projectObjects)
        {
            bool groupComplete = false;

            var groupEntity = group.ToEntity();
            FacetClient.CallFacet<FacetSync, ProjectEntity>(this, f => f.SyncProject(groupEntity))
                .Then((result) =>
                {
                    groupComplete = true;
                })
            ;

            yield return new WaitUntil(() => groupComplete);
        }


        // ClientDetailObjects
        var clientDetailObjects = realm.All<ClientDetailObject>().ToList();

        foreach (var group in clientDetailObjects)
        {
            bool groupComplete = false;

            var groupEntity = group.ToEntity();
            FacetClient.CallFacet<FacetSync, ClientDetailEntity>(this, f => f.SyncClientDetail(groupEntity))
                .Then((result) =>
                {
                    groupComplete = true;
                })
            ;

            yield return new WaitUntil(() => groupComplete);
        }

        // Instruments are migrated last, after groups, gear sets, equipment codes, projects and
        // client details have all been sent.
        var instruments = realm.All<InstrumentObject>().ToList();
        int i = 0;

        Debug.Log($"[Migrate] Instruments queued: {instruments.Count}");
        foreach (var inst in instruments)
        {
            // The pre-increment gives a 1-based progress count. For example, the third of 50
            // instruments logs "3/50".
            Debug.Log($"{++i}/{instruments.Count} |   {inst.clientIdentifier} {inst.plantIdentifier} {inst.tagIdentifier}");

            bool groupComplete = false;

            var groupEntity = inst.ToEntity();

            FacetClient.CallFacet<FacetSync, InstrumentEntity>(this, f => f.SyncInstrumentObjects(groupEntity))
                .Then((result) =>
                {
                    groupComplete = true;
                })
            ;

            yield return new WaitUntil(() => groupComplete);
        }
        realm = null;
        instruments = null;
    }
}
