/*
 * Shows one group slot of the minimap: up to five rider sprites arranged by count and coloured by
 * the jerseys the group holds, with a highlighted background and "_on" sprite variants when
 * selected. UpdateGroupInfo stores the group and rebuilds the jersey list. UpdateJerseys applies
 * that list to visible riders and runs again whenever Selected changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MiniMapGroup : MonoBehaviour {
    public UISprite Background;
    public List<UISprite> Riders;

    public Group Group
    {
        get;
        set;
    }

    private bool _isSelected;

    /// <summary>
    /// Setting the same value does nothing; a change swaps the background sprite and reapplies
    /// rider sprites for the new state.
    /// </summary>
    public bool Selected
    {
        get
        {
            return this._isSelected;
        }

        set
        {
            if(value==this._isSelected)
            {
                return;
            }

            this._isSelected = value;
            this.Background.spriteName = (!value) ? "groups_button" : "groups_button_high";
            UpdateJerseys();
        }
    }

    /// <summary>
    /// Row n - 1 holds the offsets for n shown riders, with zero entries for unused slots; for
    /// example, two riders go to (-20, 18) and (20, -18).
    /// </summary>
    private static Vector3[][] riderPos = new Vector3[][]
    {
        new Vector3[] {new Vector3(00f, 00f, 0f), new Vector3(00f, 00f, 0f), new Vector3(00f, 00f, 0f), new Vector3(00f, 00f, 0f), new Vector3(00f, 00f, 0f) },
        new Vector3[] {new Vector3(-20f, 18f, 0f), new Vector3(20f, -18f, 0f), new Vector3(00f, 00f, 0f), new Vector3(00f, 00f, 0f), new Vector3(00f, 00f, 0f) },
        new Vector3[] {new Vector3(00f, 28f, 0f), new Vector3(-31f, -28f, 0f), new Vector3(31f, -28f, 0f), new Vector3(00f, 00f, 0f), new Vector3(00f, 00f, 0f) },
        new Vector3[] {new Vector3(-31f, 30f, 0f), new Vector3(31f, 30f, 0f), new Vector3(-31f, -30f, 0f), new Vector3(31f, -30f, 0f), new Vector3(00f, 00f, 0f) },
        new Vector3[] {new Vector3(-38f, 45f, 0f), new Vector3(38f, 45f, 0f), new Vector3(00f, 00f, 0f), new Vector3(-38f, -45f, 0f), new Vector3(38f, -45f, 0f) },
    };

    /// <summary>
    /// Indexed by a JerseyType's integer value to pick a rider sprite name.
    /// </summary>
    private static string[] riderImgName = new string[]
    {
        "groups_gray", "groups_red", "groups_yellow", "groups_green", "groups_white", "groups_gray"
    };

    /// <summary>
    /// Jersey shown on each of the five rider slots; TEAM is the value for slots without a held
    /// jersey.
    /// </summary>
    private List<JerseyType> cacheJerseys = new List<JerseyType>() { JerseyType.TEAM, JerseyType.TEAM, JerseyType.TEAM, JerseyType.TEAM, JerseyType.TEAM };

    public void UpdateGroupInfo(Group group)
    {
        this.Group = group;

        // Example: a group of 3 holding yellow and green shows riders 0 to 2 at row 2 positions,
        // with jerseys YELLOW, GREEN, TEAM.
        int numCyclists = Mathf.Min(5, group.Cyclists.Count);

        for(int i=0;i<5;i++)
        {
            if(i<numCyclists)
            {
                Riders[i].alpha = 1f;
                Riders[i].transform.localPosition = riderPos[numCyclists - 1][i];
            }
            else
            {
                Riders[i].alpha = 0f;
            }

            cacheJerseys[i] = JerseyType.TEAM;
        }

        // Held jerseys fill slots from the front in the fixed order yellow, polka, green, white; a
        // jersey in a slot past the visible riders is not drawn.
        int ndx = 0;

        if (group.HasJersey(JerseyType.YELLOW))
        {
            cacheJerseys[ndx] = JerseyType.YELLOW;
            ndx++;
        }

        if (group.HasJersey(JerseyType.POLKA))
        {
            cacheJerseys[ndx] = JerseyType.POLKA;
            ndx++;
        }

        if (group.HasJersey(JerseyType.GREEN))
        {
            cacheJerseys[ndx] = JerseyType.GREEN;
            ndx++;
        }

        if (group.HasJersey(JerseyType.WHITE))
        {
            cacheJerseys[ndx] = JerseyType.WHITE;
            ndx++;
        }

        UpdateJerseys();
    }

    private void UpdateJerseys()
    {
        for (int i = 0; i < 5; i++)
        {
            // Hidden riders keep their previous sprite name.
            if (Riders[i].alpha == 1f)
            {
                Riders[i].spriteName = (!this._isSelected) ? riderImgName[(int)cacheJerseys[i]] : riderImgName[(int)cacheJerseys[i]] + "_on";
            }
        }
    }
}
