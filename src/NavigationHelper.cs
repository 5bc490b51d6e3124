/*
 * Keeps keyboard and gamepad UI navigation from losing focus. Each frame it records the selected
 * object while that object is active. When nothing is selected or the selection went inactive, it
 * reselects the remembered object, or else the event system's first-selected object. Optional Text
 * fields show debug state.
 */
using UnityEngine;
using UnityEngine.UI;

public class NavigationHelper : MonoBehaviour
{
	[SerializeField]
	GameObject lastSelectedObject = null;

	[SerializeField]
	Text debugDisplay = null;
	[SerializeField]
	Text debugDisplay2 = null;
	[SerializeField]
	Text debugDisplaySelectedObject = null;

	/// <summary>
	/// Builds "Root/Child/Leaf" recursively; a missing object gives "null".
	/// </summary>
	string getObjectPath(GameObject obj)
	{
		// The recursion climbs to the root, so a leaf under Canvas/Panel yields
		// "Canvas/Panel/Leaf".
		if (!obj)
			return "null";
		if (!!obj.transform.parent)
			return getObjectPath(obj.transform.parent.gameObject) + "/" + obj.name;
		return obj.name;
	}

	void Update()
	{
		var ev = UnityEngine.EventSystems.EventSystem.current;
		if (!!ev)
		{
			// A selection is treated as lost when it is null or when its object or any parent is
			// inactive. Restoring it lets navigation input keep working.
			if (ev.currentSelectedGameObject == null || !ev.currentSelectedGameObject.activeInHierarchy)
			{
				if (!!lastSelectedObject && lastSelectedObject.activeInHierarchy)
					ev.SetSelectedGameObject(lastSelectedObject);
				else
					ev.SetSelectedGameObject(ev.firstSelectedGameObject);
			}
			else
			{
				// Only an active selection is remembered, so the fallback never points at a hidden
				// object.
				lastSelectedObject = ev.currentSelectedGameObject;
			}
		}

		if (!!debugDisplay && debugDisplay.isActiveAndEnabled && !!ev)
		{
			debugDisplay.text = string.Format("ev: {0}\nnavigationEnabled: {1}\ninput module: {2}\ncurrentObject: {3}\nlastObject: {4}",
				ev.name,
				ev.sendNavigationEvents,
				!ev.currentInputModule ? "none" : ev.currentInputModule.name,
				getObjectPath(ev.currentSelectedGameObject),
				getObjectPath(lastSelectedObject)
			);
		}

		if (!!debugDisplay2 && debugDisplay2.isActiveAndEnabled)
		{
			// With no event system, the format gives an empty string. Otherwise the multi-line
			// description is joined onto one line with "; ".
			debugDisplay2.text = string.Join("; ", string.Format("{0}", ev).Split('\n'));
		}

		if (!!debugDisplaySelectedObject && !!ev)
			debugDisplaySelectedObject.text = getObjectPath(ev.currentSelectedGameObject);
	}
}
