/*
 * Switches among the overview, edit and action menus so that only the chosen one is active, then
 * opens it. Other code uses the static editProject and actionProject delegates to ask for a menu
 * for a project ObjectId. This component subscribes to them in Start and unsubscribes in
 * OnDestroy.
 */
using MongoDB.Bson;
using UnityEngine;

public class BuildProjectSubpanel : SubPanel
{
	/// <summary>
	/// Starting with an empty lambda means invoking it with no subscribers does not throw.
	/// </summary>
	public static ProjectObjectAction editProject = a => { };

	public static ProjectObjectAction actionProject = a => { };

	[SerializeField] public BuildProjectOverview overview;
	[SerializeField] public BuildProjectEdit edit;
	[SerializeField] public BuildProjectAction action;

	private void Start()
	{
		editProject += EditProject;
		actionProject += ActionProject;
	}

	private void OnDestroy()
	{
		editProject -= EditProject;
		actionProject -= ActionProject;
	}

	public override void OnOpen()
	{
		base.OnOpen();
		ShowMenu(overview);
	}

	public void ActionProject(ObjectId o)
	{
		// Set runs after ShowMenu, so it comes after the menu's OnOpen.
		ShowMenu(action);
		action.Set(o);
	}

	public void EditProject(ObjectId o)
	{
		ShowMenu(edit);
		edit.Set(o);
	}

	/// <summary>
	/// A null argument falls back to the overview. Each menu is shown or hidden by comparing it
	/// with the target.
	/// </summary>
	public void ShowMenu(BuildProjectMenu o = null)
	{
		if (o == null)
		{
			o = overview;
		}

		Debug.Log("Show menu " + o.name);
		overview.gameObject.SetActive(overview == o);
		edit.gameObject.SetActive(edit == o);
		action.gameObject.SetActive(action == o);
		o.OnOpen();
	}

	public delegate void ProjectObjectAction(ObjectId o);
}
