/*
 * Plays a UI tick whenever scrolling changes which active inventory child sits closest to this
 * object, comparing positions in 2D.
 */
using BAT;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SoundGuiScrollSeparator : MonoBehaviour
{
    public ScrollRect scrollRect;
    public string ClipId = "button";

    public Transform nearestConsumable;
    public int nearestConsumableIndex;
    public Transform inventoryParent;
    public List<Transform> inventory;

    /// <summary>
    /// Run this after the children are active, with at least one of them active, since inventory[0]
    /// seeds the search. Each call adds another scroll listener.
    /// </summary>
    public void Init()
    {
        inventory = new List<Transform>();

        foreach (Transform t in inventoryParent)
        {
            if (t.gameObject.activeInHierarchy)
            {
                inventory.Add(t);
            }
        }

        scrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);

        nearestConsumable = inventory[0];
        nearestConsumable = FindNearest();
        nearestConsumableIndex = inventory.IndexOf(nearestConsumable);
    }

    private void OnScrollRectValueChanged(Vector2 value)
    {
        var nearestNew = FindNearest();

        if (inventory.IndexOf(nearestConsumable) != inventory.IndexOf(nearestNew))
        {
            nearestConsumable = nearestNew;
            nearestConsumableIndex = inventory.IndexOf(nearestConsumable);

            Singleton<GameSoundManager>.Instance.PlayClip(ClipId);
        }
    }

    /// <summary>
    /// Starts from the current nearest item and replaces it only on a strictly smaller distance, so
    /// ties keep the current item and don't retrigger the sound.
    /// </summary>
    private Transform FindNearest()
    {
        Transform nearest = nearestConsumable;

        float minDistance = Vector2.Distance(transform.position, nearestConsumable.transform.position);

        for (int i = 0; i < inventory.Count; i++)
        {
            float distance = Vector2.Distance(transform.position, inventory[i].transform.position);
            if (distance < minDistance)
            {
                nearest = inventory[i];
                minDistance = distance;
            }
        }

        return nearest;
    }
}
