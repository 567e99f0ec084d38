/*
 * Draws a race-stage minimap in an NGUI panel. It has a Vectrosity line for the stage's height
 * profile, gate icons with pillars that drop to that line, and a leader icon and camera marker
 * that slide along it, plus a second view of up to five rider groups. Start must build the
 * topology first, because that step sets minimapWidth, RATIO_WIDTH and points, which gate
 * placement, group layout and every position update read. Horizontal positions are tile number
 * times RATIO_WIDTH, and heights come from profile points sampled every steps tiles. ShowMap and
 * ShowGroups switch views through widget alpha, and Update and UpdateGroups read GroupsView.alpha
 * to decide which view to refresh.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Vectrosity;

public class MiniMap : MonoBehaviour 
{
    /// <summary>
    /// MIN_Y and RATIO_HEIGHT map raw profile values to UI y; see NormalizeData for how they
    /// combine.
    /// </summary>
    private const float MIN_Y = 130f;
    private const float RATIO_HEIGHT = 0.55f;
    /// <summary>
    /// Horizontal space kept free left and right of the profile: minimapWidth is the screen width
    /// in UI units minus both, and icon x positions are offset by WIDTH_LEFT.
    /// </summary>
    private const float WIDTH_LEFT = 871f;
    private const float WIDTH_RIGHT = 173f;
    private const float LINE_WEIGHT = 350f;
    /// <summary>
    /// Y of gate icons, above the highest profile point, which NormalizeData caps at 130 + 300 *
    /// 0.55 = 295.
    /// </summary>
    private const float TOP_BORDER_Y = 309f;
    /// <summary>
    /// A gate closer than GATE_LIMIT_X to the gate placed before it, or to the right edge, is moved
    /// down by GATE_OFFSET_Y so icons don't overlap.
    /// </summary>
    private const float GATE_LIMIT_X = 49f;
    private const float GATE_OFFSET_Y = -45f;
    /// <summary>
    /// Layout inputs for the group slots; see AdjustGroupView.
    /// </summary>
    private const float GROUPS_GAP = 30f;
    private const float GROUPS_MIN_MARGIN = 45f;
    private const float GROUPS_WIDTH = 190f;

    public Material lineMaterial;

    private VectorLine mapTopology;

    public UIWidget ParentGates;
    public UIWidget GroupsView;

    public GameObject PrefabGate;

    public UISprite LeaderIcon;
    public UISprite CameraMarker;

    public UILabel LabelStart;
    public UILabel LabelEnd;

    public UISprite Line;

    /// <summary>
    /// Sampling interval, one profile point per steps tiles, used both when building points and
    /// when looking heights back up.
    /// </summary>
    private int steps = 10;

    public UISprite RestockGateIcon;
    public UISprite RestockGateIconPillar;
    public List<UISprite> GreenGatesIcons = new List<UISprite>();
    public List<UISprite> GreenGateIconPillars = new List<UISprite>();
    public List<UISprite> PolkaGatesIcons = new List<UISprite>();
    public List<UISprite> PolkaGateIconPillars = new List<UISprite>();

    public List<MiniMapGroup> Groups;
    public List<UILabel> GroupTimes;

    private EtapeData etape;

    /// <summary>
    /// Profile vertices in local UI space, one per steps tiles plus two flat points at the end;
    /// null until GenerateTopology runs.
    /// </summary>
    private Vector3[] points;

    private float groupsMargin, groupsWidth, groupsGap;

    /// <summary>
    /// minimapWidth is the drawable profile width in UI units; RATIO_WIDTH is UI units per tile,
    /// with one raw sample per tile.
    /// </summary>
    private float RATIO_WIDTH, minimapWidth;

    private void Start()
    {
        Singleton<GameDataManager>.Instance.Load();
        // Selected etape ids are 1-based indices into the singleplayer etape list, which is read
        // in multiplayer too; only the source of the id changes.
        etape = Singleton<GameDataManager>.Instance.SingleplayerStateData.EtapesDataList[(GameplayController.Instance.IsMultiplayer ? Singleton<GameDataManager>.Instance.MultiplayerStateData.SelectedEtapeId : Singleton<GameDataManager>.Instance.SingleplayerStateData.SelectedEtapeId) - 1];
        // Order matters: GenerateTopology sets the width, ratio and points that GenerateGates and
        // AdjustGroupView read.
        this.GenerateTopology(etape.StaticData.RawData);
        this.GenerateGates(etape);
        this.AdjustGroupView();
        GameplayController.Instance.MiniMap = this;
    }

    /// <summary>
    /// Returns the profile y under a tile, or 0 before points exist. Tile 57 with steps 10 reads
    /// points[5], the sample taken at tile 50; indexes past the end clamp to the last (flat) point
    /// and negative ones to the first.
    /// </summary>
    private float GetHeightByTile(int tileNumber)
    {
        if(points==null)
        {
            return 0f;
        }
        int steps = (tileNumber / this.steps);
        if (steps > points.Length - 1)
        {
            steps = points.Length - 1;
        }
        else if (steps < 0)
        {
            steps = 0;
        }
        return points[steps].y;
    }

    public void ShowGroups()
    {
        this.updateGroups();

        // Gates are hidden through alpha, while the profile line is a separate Vectrosity object
        // and is switched off directly.
        ParentGates.alpha = 0f;
        if (mapTopology != null && mapTopology.vectorObject != null)
        {
            mapTopology.vectorObject.SetActive(false);
        }
        LabelStart.gameObject.SetActive(false);
        LabelEnd.gameObject.SetActive(false);
        // GroupsView.alpha doubles as the view-state flag read by Update and UpdateGroups.
        GroupsView.alpha = 1f;

        if (GameplayUI.Instance != null)
        {
            GameplayUI.Instance.GroupsButtonClicked();
        }
    }

    public void ShowMap()
    {
        this.UpdateMap();

        ParentGates.alpha = 1f;
        if (mapTopology != null && mapTopology.vectorObject != null)
        {
            mapTopology.vectorObject.SetActive(true);
        }
        LabelStart.gameObject.SetActive(true);
        LabelEnd.gameObject.SetActive(true);
        // Alpha 0 here makes Update resume calling UpdateMap every frame.
        GroupsView.alpha = 0f;

        if (GameplayUI.Instance != null)
        {
            GameplayUI.Instance.MinimapButtonClicked();
        }
    }

    /// <summary>
    /// Lays out the group slots across minimapWidth; below 1160 units (950 content plus 210 for
    /// margins and gaps) slots shrink to 0.75. Example: minimapWidth 876 gives scale 0.75,
    /// groupsWidth 142.5, groupsGap 30 * (876 - 712.5) / 210 ≈ 23.4 and groupsMargin ≈ 106.3, the
    /// centre x of the first slot.
    /// </summary>
    private void AdjustGroupView()
    {
        //groups
        this.Line.width = (int)minimapWidth;
        float maxWidth = 950f;
        float marginAndGaps = 210f;

        float targetWidth = marginAndGaps + maxWidth;
        float scale=1f;
        if(targetWidth>minimapWidth)
        {
            scale = 0.75f;
        }

        groupsWidth = GROUPS_WIDTH * scale;
        groupsGap = GROUPS_GAP * (minimapWidth - maxWidth * scale) / marginAndGaps;
        // Leftover width minus four gaps is split over both sides, plus half a slot because slot x
        // values are centres; the four gaps match five slots.
        groupsMargin = ((minimapWidth - maxWidth * scale) - groupsGap * 4f) / 2f + groupsWidth/2f;

        int value = 0;
        foreach (var group in Groups)
        {
            group.gameObject.transform.localScale = new Vector3(scale, scale, 1f);

            var pos = group.gameObject.transform.localPosition;
            pos.x = groupsMargin + (groupsWidth + groupsGap) * value;
            group.gameObject.transform.localPosition = pos;
            value++;
        }

        // Each time label sits midway between slot i and slot i+1, so Groups needs one more entry
        // than GroupTimes.
        for (int i = 0; i < GroupTimes.Count; i++)
        {
            var pos = GroupTimes[i].gameObject.transform.localPosition;
            pos.x = (Groups[i].gameObject.transform.localPosition.x + Groups[i + 1].gameObject.transform.localPosition.x) / 2f;
            GroupTimes[i].gameObject.transform.localPosition = pos;
        }
    }

    /// <summary>
    /// Creates one icon under ParentGates per gate except start and finish lines, and records
    /// sprint, polka and restock icons with their pillars in the public fields by type.
    /// </summary>
    private void GenerateGates(EtapeData etape)
    {
        float prevGateX = 0f;

        Dictionary<int, EtapeGateData> gates = etape.EtapeGateDataDictionary;
        foreach (int tileNumber in gates.Keys)
        {
            EtapeGateData gate = gates[tileNumber];
            if (gate.StaticData.Type == EtapeGateType.GATE_TYPE_FINISH_LINE || gate.StaticData.Type == EtapeGateType.GATE_TYPE_START_LINE)
            {
                continue;
            }
            UISprite gateSprite = ((GameObject)UnityEngine.Object.Instantiate(PrefabGate)).GetComponent<UISprite>();
            gateSprite.transform.parent = ParentGates.transform;
            gateSprite.transform.localScale = new Vector3(1f, 1f, 1f);

            // x is truncated to whole units and clamped to the right edge of the profile.
            float thisGateX = (int)(tileNumber * RATIO_WIDTH);
            if (thisGateX > minimapWidth)
            {
                thisGateX = minimapWidth;
            }

            float gateY = TOP_BORDER_Y;
            // prevGateX belongs to the gate handled just before in the dictionary's enumeration
            // order.
            if (thisGateX < prevGateX + GATE_LIMIT_X || thisGateX > minimapWidth - GATE_LIMIT_X)
            {
                gateY += GATE_OFFSET_Y;
            }

            gateSprite.transform.localPosition = new Vector3(WIDTH_LEFT + thisGateX, gateY, 0);
            prevGateX = thisGateX;

            var sprite = gateSprite.transform.Find("Pillar").GetComponent<UISprite>();
            // The pillar spans from the icon down to the profile line: gateY 309 above a profile
            // point at y 200 gives a height of 109.
            sprite.height = (int)(gateY - this.GetHeightByTile(tileNumber));
            
            switch (gate.StaticData.Type)
            {
                case EtapeGateType.GATE_TYPE_INTERMEDIATE_SPRINT:
                    gateSprite.spriteName = "gate_s";
                    sprite.color = new Color(0.2f, 0.8f, 0.2f, 1f);
                    GreenGatesIcons.Add(gateSprite);
                    GreenGateIconPillars.Add(sprite);
                    break;
                case EtapeGateType.GATE_TYPE_POLKA_1:
                    gateSprite.spriteName = "gate_1";
                    PolkaGatesIcons.Add(gateSprite);
                    PolkaGateIconPillars.Add(sprite);

                    break;
                case EtapeGateType.GATE_TYPE_POLKA_2:
                    gateSprite.spriteName = "gate_2";
                    PolkaGatesIcons.Add(gateSprite);
                    PolkaGateIconPillars.Add(sprite);

                    break;
                case EtapeGateType.GATE_TYPE_POLKA_3:
                    gateSprite.spriteName = "gate_3";
                    PolkaGatesIcons.Add(gateSprite);
                    PolkaGateIconPillars.Add(sprite);

                    break;
                case EtapeGateType.GATE_TYPE_POLKA_4:
                    gateSprite.spriteName = "gate_4";
                    PolkaGatesIcons.Add(gateSprite);
                    PolkaGateIconPillars.Add(sprite);

                    break;
                case EtapeGateType.GATE_TYPE_POLKA_HC:
                    gateSprite.spriteName = "gate_hc";
                    PolkaGatesIcons.Add(gateSprite);
                    PolkaGateIconPillars.Add(sprite);
                    break;
                // Only one restock icon is kept; a later restock gate replaces the reference.
                case EtapeGateType.GATE_TYPE_RESTOCK:
                    gateSprite.spriteName = "gate_r";
                    sprite.color = new Color(0f, 0.8f, 1f, 1f);
                    RestockGateIcon = gateSprite;
                    RestockGateIconPillar = sprite;
                    break;
                // Other types get the sprint look but are added to no list.
                default:
                    gateSprite.spriteName = "gate_s";
                    sprite.color = new Color(0.2f, 0.8f, 0.2f, 1f);
                    break;
            }
        }

    }

    /// <summary>
    /// Builds the profile line. UI width comes from the UIRoot's activeHeight and the screen
    /// aspect: activeHeight 1080 on a 1920x1080 screen gives 1920, leaving 1920 - 871 - 173 = 876
    /// units for the profile.
    /// </summary>
    private void GenerateTopology(int[] rawData)
    {
        float[] normalizedHeights = NormalizeData(rawData);

        UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(gameObject);
        float currentScreenWidth = uiRoot.activeHeight * Screen.width / Screen.height;

        minimapWidth = currentScreenWidth - WIDTH_LEFT - WIDTH_RIGHT;
        // One raw sample per tile, so the whole stage spans minimapWidth.
        RATIO_WIDTH = minimapWidth / rawData.Length;
        points = GeneratePoints(normalizedHeights);

        mapTopology = new VectorLine("topology", points, lineMaterial, LINE_WEIGHT, LineType.Continuous, Joins.Fill);

        mapTopology.Draw3D();
        // Parented under this object so the line moves with the minimap.
        mapTopology.vectorObject.transform.parent = gameObject.transform;
        mapTopology.vectorObject.transform.localPosition = new Vector3(0f, 0f, -10f);
        mapTopology.vectorObject.transform.localScale = new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// Maps raw heights to UI y so the lowest sample sits at MIN_Y and the span is at most 300 *
    /// RATIO_HEIGHT = 165 units. Example: min 100 and max 700 give scaleFactor 0.5, so 100 maps to
    /// 130 and 700 to 295; a span of 300 or less keeps scale 1. Needs at least one sample, since
    /// data[0] seeds both min and max.
    /// </summary>
    private float[] NormalizeData(int[] data)
    {
        int maxInData = data[0];
        int minInData = data[0];
        //find biggest and smallest value in array
        for (int i = 1; i < data.Length; i++)
        {
            int temp = data[i];
            if (temp < minInData)
                minInData = temp;
            else if (temp > maxInData)
                maxInData = temp;
        }
        float scaleFactor = 1f;
        if (maxInData - minInData > 300f)
        {
            scaleFactor = 300f/(maxInData - minInData);
        }
        float shift = MIN_Y - minInData * RATIO_HEIGHT * scaleFactor;

        float[] normalizedData = new float[data.Length];
        for (int i = data.Length - 1; i >= 0; --i)
        {
            normalizedData[i] = data[i] * RATIO_HEIGHT * scaleFactor + shift;
        }

        return normalizedData;
    }


    /// <summary>
    /// Takes one height every steps entries, then appends two flat points at the last sampled
    /// height, one at the stage end and one 20 tiles beyond. Example: 95 heights give an array of
    /// 11; samples at tiles 0 to 80 fill indices 0 to 8, index 9 sits at x 95 * RATIO_WIDTH and
    /// index 10 at 115 * RATIO_WIDTH, both at points[8].y.
    /// </summary>
    private Vector3[] GeneratePoints(float[] heights)
    {
        Vector3[] points = new Vector3[heights.Length / steps + 2];
        for (int i = 0; i <= heights.Length - steps; i += steps)
        {
            points[i / steps] = new Vector3(i * RATIO_WIDTH, heights[i], 0);
        }
        points[points.Length - 2] = new Vector3(heights.Length * RATIO_WIDTH, points[points.Length - 3].y, 0);
        points[points.Length - 1] = new Vector3((heights.Length + 20) * RATIO_WIDTH, points[points.Length - 3].y, 0);
        return points;
    }

    /// <summary>
    /// Icons are only animated while the map view is shown.
    /// </summary>
    private void Update()
    {
        if (GroupsView.alpha == 0f)
        {
            this.UpdateMap();
        }

        //Manage visibility topology
        if (mapTopology != null && mapTopology.vectorObject != null)
        {
            // Checked every frame, so the line is also hidden while paused or after the etape
            // finishes, whatever ShowMap set.
            mapTopology.vectorObject.SetActive(!GameplayController.Instance.IsPaused() && !GameplayController.Instance.EtapeFinished && GroupsView.alpha <= 0f);
        }    
    }

    /// <summary>
    /// Moves the leader icon and camera marker toward their tiles with per-frame easing; without a
    /// leader, tile 1 is used.
    /// </summary>
    private void UpdateMap()
    {
        Cyclist leader = GameplayController.Instance.PlayerLeader;
        int tileRidden = leader != null ? leader.GetCurrentTile() : 1;
        float newX = tileRidden * RATIO_WIDTH;

        if (newX > minimapWidth)
        {
            newX = minimapWidth;
        }
        else if (newX < 0)
        {
            newX = 0;
        }

        // The icon's y closes 5% of the gap to 5 units above the profile each frame: from y 200
        // toward a target of 230 it moves 1.5.
        float lerpValueY = this.GetHeightByTile(tileRidden) + 5f - LeaderIcon.transform.localPosition.y;

        LeaderIcon.transform.localPosition = new Vector3(WIDTH_LEFT + newX, LeaderIcon.transform.localPosition.y + lerpValueY * 0.05f, 0f);

        Cyclist cameraFollowed = GameplayController.Instance.GameCamera.CameraFollowedCyclist;
        tileRidden = cameraFollowed.GetCurrentTile();
        newX = tileRidden * RATIO_WIDTH;

        // The marker x is clamped by half its width so it stays within the profile ends, then
        // closes 15% of the remaining distance per frame; its y is pinned at 0.
        float halfCmSize = CameraMarker.width * 0.5f;
        if(newX < halfCmSize)
        {
            newX = CameraMarker.width * 0.5f;
        }
        else if (newX > minimapWidth - halfCmSize)
        {
            newX = minimapWidth - halfCmSize;
        }

        lerpValueY = newX - CameraMarker.transform.localPosition.x;
        CameraMarker.transform.localPosition = new Vector3(CameraMarker.transform.localPosition.x + lerpValueY * 0.15f, 0, 0);
    }



    /// <summary>
    /// Refreshes slots only while the groups view is shown; ShowGroups calls updateGroups directly
    /// because alpha is still 0 at that point.
    /// </summary>
    public void UpdateGroups()
    {
        if(this.GroupsView.alpha == 0f)
        {
            return;
        }
        this.updateGroups();
    }

    /// <summary>
    /// Fills up to five slots from the controller's groups, ignoring groups whose cyclists have all
    /// finished. With five or fewer they keep the controller's order; with more, a subset is picked
    /// and sorted by GroupEnding.
    /// </summary>
    private void updateGroups()
    {
        List<Group> groups = GameplayController.Instance.Groups;

        groups = groups.FindAll(g => g.Cyclists.FindAll(c => !c.Finished).Count > 0);

        Group playerGroup = null;
        
        Cyclist followedCyclist = GameplayController.Instance.GameCamera.CameraFollowedCyclist;
        if(followedCyclist!=null)
        {
            playerGroup = groups.Find(g => g.Cyclists.Contains(followedCyclist));
        }

        // Picking order: the followed cyclist's group, the peloton, the last group in the list,
        // jersey holders, then followers groups and finally any groups, larger first; the Contains
        // checks add each group once.
        if (groups.Count > 5)
        {
            List<Group> importantGroups = new List<Group>();

            if (followedCyclist != null && playerGroup!=null )
            {
                importantGroups.Add(playerGroup);
            }

            Group pelotonGroup = groups.Find(g => g.Type == GroupType.PELOTON);
            if (pelotonGroup != null && !importantGroups.Contains(pelotonGroup))
            {
                importantGroups.Add(pelotonGroup);
            }
            //last group

            Group lastGroup = groups[groups.Count - 1];
            if (!importantGroups.Contains(lastGroup))
            {
                importantGroups.Add(lastGroup);
            }

            //jersey groups

            Group[] jerseyGroups = new Group[Enum.GetValues(typeof(JerseyType)).Length];
            // Each group fills only the slot of its first jersey in the order yellow, polka,
            // green, white, and a later group with the same jersey overwrites an earlier one.
            foreach (Group group in groups)
            {
                if (group.HasJersey(JerseyType.YELLOW))
                {
                    jerseyGroups[(int)JerseyType.YELLOW] = group;
                    continue;
                }
                else if (group.HasJersey(JerseyType.POLKA))
                {
                    jerseyGroups[(int)JerseyType.POLKA] = group;
                    continue;
                }
                else if (group.HasJersey(JerseyType.GREEN))
                {
                    jerseyGroups[(int)JerseyType.GREEN] = group;
                    continue;
                }
                else if (group.HasJersey(JerseyType.WHITE))
                {
                    jerseyGroups[(int)JerseyType.WHITE] = group;
                    continue;
                }
            }

            for (int i = (int)JerseyType.YELLOW; i < (int)JerseyType.WHITE && importantGroups.Count <= 5; i++)
            {
                if (jerseyGroups[i] != null)
                {
                    Group group = jerseyGroups[i];
                    if (!importantGroups.Contains(group))
                    {
                        importantGroups.Add(group);
                    }
                }
            }

            if (importantGroups.Count < 5)
            {
                List<Group> followersGroups = groups.FindAll(g => g.Type == GroupType.FOLLOWERS).OrderByDescending(x => x.Cyclists.Count).ToList();

                for (int i = 0; i < followersGroups.Count && importantGroups.Count <= 5; i++)
                {
                    Group group = followersGroups[i];
                    if (!importantGroups.Contains(group))
                    {
                        importantGroups.Add(group);
                    }
                }
            }


            if (importantGroups.Count < 5)
            {
                List<Group> sortedGroups = groups.OrderByDescending(x => x.Cyclists.Count).ToList();
                for (int i = 0; i < sortedGroups.Count && importantGroups.Count <= 5; i++)
                {
                    Group group = sortedGroups[i];
                    if (!importantGroups.Contains(group))
                    {
                        importantGroups.Add(group);
                    }
                }
            }

            importantGroups = importantGroups.OrderBy(g => g.GroupEnding).ToList();
            groups = importantGroups;

        }


        // Used slots go to y 68 and their time labels to 31.8; unused slots and labels are moved
        // to y -10000 to hide them.
        for (int i = 0; i < 5; i++)
        {
            if (i < groups.Count)
            {
                Vector3 pos = Groups[i].transform.localPosition;
                pos.y = 68f;
                Groups[i].transform.localPosition = pos;

                //show times
                if (i > 0)
                {
                    // The gap is distance divided by the speed of the leading group's first
                    // cyclist. The whole part prints as the first field and the fraction times 60
                    // as the second, so 2.5 shows as 02'30".
                    float timeLag = groups[i].GroupEnding - groups[i - 1].GroupBegining;
                    float lateVelocity = groups[i - 1].Cyclists[0].Velocity.magnitude;

                    float time = (timeLag / lateVelocity);
                    GroupTimes[i - 1].text = String.Format("{0:00}'{1:00}\"",((int)time), ((time-(int)time) * 60));
                    pos = GroupTimes[i - 1].transform.localPosition;
                    pos.y = 31.8f;
                    GroupTimes[i - 1].transform.localPosition = pos;
                }

                Groups[i].UpdateGroupInfo(groups[i]);
                // Highlights the slot that holds the camera-followed cyclist and clears the
                // others.
                Groups[i].Selected = groups[i] == playerGroup;
            }
            else
            {
                Vector3 pos = Groups[i].transform.localPosition;
                pos.y = -10000f;
                Groups[i].transform.localPosition = pos;

                if (i > 0)
                {
                    Vector3 pos2 = GroupTimes[i - 1].transform.localPosition;
                    pos2.y = -10000f;
                    GroupTimes[i - 1].transform.localPosition = pos2;
                }
            }
        }
    }

    /// <summary>
    /// Points the camera at the first cyclist of the clicked slot's group and, if that slot wasn't
    /// already highlighted, makes it the only highlighted one.
    /// </summary>
    public void GroupButtonPressed(GameObject sender)
    {
        int groupID = this.Groups.IndexOf(sender.GetComponent<MiniMapGroup>());

        Group selectedGroup = this.Groups[groupID].Group;
        Cyclist cyclistToFollow = selectedGroup.Cyclists[0];
        GameplayController.Instance.GameCamera.SetCameraFollowedCyclist(cyclistToFollow, false);
        GameplayController.Instance.GameCamera.ResetOffsets();
        if(!this.Groups[groupID].Selected)
        {
            foreach(var group in this.Groups)
            {
                group.Selected = (group == this.Groups[groupID]);
            }
        }
    }
}
