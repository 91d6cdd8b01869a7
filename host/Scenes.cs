// The scenes Unity would load from scene files: the splash scene and the main scene, with the
// inspector data the jobs read. The engine stand-in fills the references a scene leaves null.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    public static void Register()
    {
        SceneManager.RegisterScene("splash", () => new GameObject("Splash", typeof(Starter)));
        SceneManager.RegisterScene("main", BuildMain);
    }

    static readonly Type[] roots =
    {
        typeof(InspecRealm), typeof(Constants), typeof(ContextOptions), typeof(ContextFramingWindow), typeof(SystemState),
        typeof(PanelController), typeof(ModalPanel), typeof(ToastPanel), typeof(UIModalDialog), typeof(PopupPanel),
        typeof(AWSBucket), typeof(RealmLocal), typeof(RealmLocalRemoteConnection), typeof(JobController),
        typeof(PrintingUtility), typeof(PDFCreator), typeof(SendGridEmailController), typeof(UIAddCalibrationReadWrite), typeof(Internet),
    };

    static void BuildMain()
    {
        foreach (var t in roots) new GameObject(t.Name, t);
        var panels = new GameObject(nameof(ContextTarget), typeof(ContextTarget)).transform;
        foreach (var t in typeof(UIPanel).Assembly.GetTypes().Where(t => typeof(UIPanel).IsAssignableFrom(t) && !t.IsAbstract).OrderBy(t => t.Name))
            new GameObject(t.Name, t).transform.SetParent(panels);
    }
}
