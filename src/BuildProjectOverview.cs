/*
 * Each time the menu opens, it rebuilds one UIProjectView under buildPoint for every ProjectObject
 * in the current realm. The create button opens the subpanel's edit menu, and no project is set
 * for it.
 */
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using static Util;

public class BuildProjectOverview : BuildProjectMenu
{
	[SerializeField] private Transform buildPoint;
	[SerializeField] private UIProjectView view;
	[SerializeField] private Button createNewProject;

	[SerializeField] private BuildProjectSubpanel subpanel;

	private void Start()
	{
		createNewProject.onClick.AddListener(CreateNewProject);
	}

	private void CreateNewProject()
	{
		subpanel.ShowMenu(subpanel.edit);
	}

	public override void OnOpen()
	{
		base.OnOpen();
		// The query is copied into a list before any rows are built, so the loop below works from
		// that copy.
		List<ProjectObject> objects = InspecRealm.instance.CurrentRealm.All<ProjectObject>().ToList();
		buildPoint.DestroyChildren(false);
		foreach (ProjectObject o in objects)
		{
			Instantiate(view, buildPoint).Set(o);
		}
	}
}
