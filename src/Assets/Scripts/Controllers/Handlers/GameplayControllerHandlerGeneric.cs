/*
 * Runs one race stage from setup to teardown: Start builds the map, AI, UI, peloton and cyclists,
 * and each Update re-sorts riders by forward position and then drives grouping, messages, cyclist
 * updates and sounds. Cyclists are kept in an Adapter list re-sorted every frame, in a fixed
 * snapshot array for time-budgeted updates, and in two id-indexed arrays for active and inactive
 * riders. Once every active cyclist has finished, Update waits a short timer and starts the
 * StageFinished coroutine exactly once. That coroutine advances tour state, hands off to jersey,
 * energy, objective and challenge hooks, logs analytics, reports leaderboard scores, saves data
 * and tears down the scene over several frames. Most per-mode behaviour lives in virtual hooks
 * that are empty here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameplayControllerHandlerGeneric {

    /// <summary>
    /// Seconds of fast-forward-scaled time between regroupings; UpdateGroups resets it to the same
    /// 5.0 each time it fires.
    /// </summary>
    private float GroupsUpdateTimer = 5.0F;
    /// <summary>
    /// Delay after EtapeFinished becomes true before StageFinished starts; counted with
    /// Time.deltaTime only, so fast-forward does not shorten it.
    /// </summary>
    private float EtapeFinishedTimer = 2.0F;
    protected GameplayController Adapter;
    /// <summary>
    /// Guards StageFinished so it is started once even though Update keeps running after the timer
    /// reaches zero.
    /// </summary>
    private bool EtapeFinishedHandled = false;

    private float _fastForwardingSpeed = 1.0F;
    private bool _isPaused = false;

    /// <summary>
    /// Active cyclists indexed by assigned id, filled by CreateCyclistObject; any assigned id must
    /// be below 110 or the store throws.
    /// </summary>
    protected Cyclist[] CyclistsOrderedById = new Cyclist[110];
    /// <summary>
    /// Same 110-slot layout for cyclists created by CreateInactiveCyclistObject, which have no
    /// GameObject and are not in Adapter.Cyclists.
    /// </summary>
    protected Cyclist[] CyclistsOrderedByIdInactives = new Cyclist[110];

    /// <summary>
    /// Snapshot of Adapter.Cyclists taken at the end of Start; it keeps that order even though
    /// Adapter.Cyclists is re-sorted every frame.
    /// </summary>
    private Cyclist[] ArrayCyclists;

    /// <summary>
    /// Real-time budget in seconds for full cyclist updates per frame, measured with
    /// Time.realtimeSinceStartup.
    /// </summary>
    private float maximumCyclistUpdateTime = 0.015f;
    /// <summary>
    /// Index into ArrayCyclists where the budget last ran out; the next frame starts full updates
    /// just after it.
    /// </summary>
    private int lastUpdatedCyclistIndex = 0;

    /// <summary>
    /// Raised in steps of 0.08 as Start proceeds, reaching 0.8 at its end, so callers can read
    /// setup progress.
    /// </summary>
    public float StartingProgress = 0.0F;

    public GameplayControllerHandlerGeneric(GameplayController proxy) {
        this.Adapter = proxy;
    }

    public virtual void Start() {
        // All three clocks start at the same instant so GetCurrentRaceTime can work from their
        // differences.
        this.Adapter.StartTime = Time.time;
        this.Adapter.TimeaOfFirstRiderFinished = Time.time;
        this.Adapter.EndTime = Time.time;
        Singleton<SoundManager>.Instance.LoadSounds("Generic");
        Singleton<Controller>.Instance.SetupAssetsQuality();

        // Selected etape ids are 1-based; subtracting 1 gives the index into EtapesDataList. The
        // multiplayer subclass takes its id from MultiplayerStateData but still indexes the
        // singleplayer list.
        int id = Singleton<GameDataManager>.Instance.SingleplayerStateData.SelectedEtapeId - 1;
        if (this is GameplayControllerHandlerNormalMultiplayer) {
            id = Singleton<GameDataManager>.Instance.MultiplayerStateData.SelectedEtapeId - 1;
        }

        this.Adapter.Map = MapBuilder.CreateMap(Singleton<GameDataManager>.Instance.SingleplayerStateData.EtapesDataList[id], this.Adapter.MapPrefab);
        this.StartingProgress = 0.08F;
        this.Adapter.Map.ResetGates();
        this.StartingProgress = 0.16F;
        Singleton<AIManager>.Instance.Init();
        this.StartingProgress = 0.24F;

        GameObject gui = UnityEngine.Object.Instantiate(this.Adapter.GameplayUIPrefab) as GameObject;
        gui.name = "GameplayUI";
        this.StartingProgress = 0.32F;

        // Add peloton there, because GroupManager gets the array
        this.Adapter.Groups.Add(new Group(GroupType.PELOTON));
        this.Adapter.Peloton = this.Adapter.Groups[0];

        this.StartingProgress = 0.40F;
        // Subclasses fill Adapter.Cyclists here; the camera call and snapshot below read
        // Cyclists[0], so at least one active cyclist is required.
        this.InstantiateCyclistsAndTeams();
        this.StartingProgress = 0.48F;

        this.Adapter.GameCamera.SetCameraFollowedCyclist(this.Adapter.Cyclists[0], true);

        this.StartingProgress = 0.56F;
        this.StartingProgress = 0.64F;

        this.ArrayCyclists = this.Adapter.Cyclists.ToArray();
        // Starting at the last index makes the first UpdateCyclists pass begin at index 0.
        this.lastUpdatedCyclistIndex = this.ArrayCyclists.Length - 1;

        this.StartingProgress = 0.72F;
        Singleton<FlurryDataHelper>.Instance.SetEnergyLocks();
        this.StartingProgress = 0.8F;
    }

    public virtual void StartGame() {
        Singleton<SoundManager>.Instance.PlaySound("CHAMPS", false);
        Singleton<SoundManager>.Instance.PlayMusic("INGAME_MUSIC", true, 1.0f);
    }

    public virtual void Update() {
        // Sorting descending by local x puts the rider furthest along at index 0, and every step
        // below relies on Cyclists[0] being the race leader and PlayerCyclists[0] the foremost
        // player rider.
        if (!this.IsPaused() && !this.Adapter.EtapeFinished) {
            this.Adapter.Cyclists = this.Adapter.Cyclists.OrderByDescending(c => c.transform.localPosition.x).ToList();
            this.Adapter.PlayerCyclists = this.Adapter.PlayerCyclists.OrderByDescending(c => c.transform.localPosition.x).ToList();

            this.UpdateGroups();
            this.UpdateVirtualYellowRanking(false);
            this.UpdateMessages();
            this.UpdateShownCyclistNames();
            this.UpdateCyclists();
            this.UpdateSounds();

            // EndTime and TimeaOfFirstRiderFinished advance by fast-forward-scaled deltas rather
            // than wall time, so race time speeds up with fast-forward. The first-rider clock
            // stops as soon as the leader has finished.
            this.Adapter.EndTime += Time.deltaTime * this.Adapter.GetFastForwardingSpeed();

            if (!this.Adapter.Cyclists[0].Finished) {
                this.Adapter.TimeaOfFirstRiderFinished += Time.deltaTime * this.Adapter.GetFastForwardingSpeed();
            }
        }

        // Runs even while paused; the timer uses Time.deltaTime, which the tiny pause timeScale
        // nearly freezes.
        if (this.Adapter.EtapeFinished) {
            this.EtapeFinishedTimer -= Time.deltaTime;
            if (this.EtapeFinishedTimer <= 0 && !this.EtapeFinishedHandled) {
                this.EtapeFinishedHandled = true;
                Coroutiner.StartCoroutine(this.StageFinished());
            }
        }
    }

    public virtual void LateUpdate() {
        // Camera work happens in LateUpdate so it sees positions after this frame's cyclist
        // updates.
        this.UpdateCameraPosition();
    }

    public virtual void OnDestroy() {

    }

    /// <summary>
    /// Returns the active cyclist for id when present. For an empty in-range slot it returns the
    /// inactive cyclist if asked to, else logs an error; when no cyclist is found, including any
    /// out-of-range id, it falls back to Cyclists[0], the current leader, so callers never get
    /// null.
    /// </summary>
    public virtual Cyclist GetCyclistById(int id, bool tryFindInactives = false) {
        if (id >= 0 && this.CyclistsOrderedById.Length > id && this.CyclistsOrderedById[id] == null) {
            if (tryFindInactives) {
                return this.CyclistsOrderedByIdInactives[id] ?? this.Adapter.Cyclists[0];
            } else {
                Debug.LogError("GameplayControllerHandlerGeneric::GetCyclistById - no cyclist with such id: " + id);
                return this.Adapter.Cyclists[0];
            }
        }
        if (id >= 0 && this.CyclistsOrderedById.Length > id && this.CyclistsOrderedById[id] != null) {
            return this.CyclistsOrderedById[id];
        }
        Debug.LogError("GameplayControllerHandlerGeneric::GetCyclistById - no cyclist with such id: " + id);
        return this.Adapter.Cyclists[0];
    }

    /// <summary>
    /// Linear search for the cyclist whose data matches by ==, checking active cyclists before
    /// inactive ones; unlike GetCyclistById it returns null when nothing matches.
    /// </summary>
    public virtual Cyclist GetCyclistByData(CyclistData data) {
        for (int i = 0; i < CyclistsOrderedById.Length; i++) {
            if (CyclistsOrderedById[i] != null && CyclistsOrderedById[i].data == data) {
                return CyclistsOrderedById[i];
            }
        }

        for (int i = 0; i < CyclistsOrderedByIdInactives.Length; i++) {
            if (CyclistsOrderedByIdInactives[i] != null && CyclistsOrderedByIdInactives[i].data == data) {
                return CyclistsOrderedByIdInactives[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Time before the first rider finished counts at the full TimeFakingMultiplicator and time
    /// after at half of it. Example: start 0, first finish 100, end 120, multiplier 60 gives 100*60
    /// + 20*60*0.5 = 6600.
    /// </summary>
    public virtual float GetCurrentRaceTime() {
        float currentRaceTime = 0.0f;
        currentRaceTime += (this.Adapter.TimeaOfFirstRiderFinished - this.Adapter.StartTime) * this.Adapter.Map.EtapeData.StaticData.TimeFakingMultiplicator;
        currentRaceTime += (this.Adapter.EndTime - this.Adapter.TimeaOfFirstRiderFinished) * this.Adapter.Map.EtapeData.StaticData.TimeFakingMultiplicator * 0.5f;
        return currentRaceTime;
    }

    public virtual bool IsPaused() {
        return this._isPaused;
    }

    public virtual void Pause(bool pause = true) {
        this._isPaused = pause;

        if (this._isPaused) {
            // Pausing sets a tiny positive timeScale rather than zero; unpausing restores 1 and
            // hides the pause panel.
            Time.timeScale = 0.0000001f;
            GameplayUI.Instance.PauseButtonSprite.spriteName = "play";
        }
        else {
            Time.timeScale = 1;
            GameplayUI.Instance.PauseButtonSprite.spriteName = "pause";
            GameplayUI.Instance.PausePanel.SetActive(false);
        }
    }

    public virtual float GetFastForwardingSpeed() {
        return this._fastForwardingSpeed;
    }

    public virtual void SetFastForwardingSpeed(float value) {
        // Clamps to the range 1 to 2: 3.0 becomes 2.0, 0.5 becomes 1.0, 1.5 is kept. The UI label
        // is refreshed only when the gameplay UI exists.
        this._fastForwardingSpeed = value > 2.0f ? 2.0f : (value < 1.0f ? 1.0f : value);

        if (GameplayUI.Instance != null) {
            GameplayUI.Instance.SetFastForwardingLabel(this._fastForwardingSpeed);
        }
    }

    /// <summary>
    /// Queues info-box texts for a landmark message, a distance milestone and a crossed gate; any
    /// argument may be null and is then skipped. After the finish-line text has been shown, every
    /// later call does nothing.
    /// </summary>
    private void AddMessages(EtapeMessageStaticData messageData, EtapeGateData gateData, EtapeMessageStaticData stageDistanceMessage) {
        if (!this.FinishLineMessageAdded) {
            if (messageData != null) {
                switch (messageData.LocalizationTag) {
                    case "SPCH_LAND_PLYR_PASSBYNOTICEABLEPOINT":
                    // Any unrecognised landmark tag falls into this default branch and shows the
                    // pass-by text, with spaces in the landmark name replaced by
                    // Globals.GENERIC_TEXT_HARD_SPACE.
                    default:
                        GameplayUI.Instance.AddInfoBoxText(InfoSpeechesPriority.INFO_MESSAGE, Localization.Localize("ID_TUTORIAL_INFO_BOX_TITLE"), Localization.Localize("SPCH_LAND_PLYR_PASSBYNOTICEABLEPOINT").Replace("%s", messageData.Name.Replace(' ', Globals.GENERIC_TEXT_HARD_SPACE)));
                        break;

                    case "SPCH_LAND_PLYR_ENTERCITY":
                        GameplayUI.Instance.AddInfoBoxText(InfoSpeechesPriority.INFO_MESSAGE, Localization.Localize("ID_TUTORIAL_INFO_BOX_TITLE"), Localization.Localize("SPCH_LAND_PLYR_ENTERCITY").Replace("%s", messageData.Name.Replace(' ', Globals.GENERIC_TEXT_HARD_SPACE)));
                        break;
                }
            }

            if (stageDistanceMessage != null) {
                switch (stageDistanceMessage.LocalizationTag) {
                    case "ID_SPEECH_BOX_PLYR_HALFETAPE":
                        GameplayUI.Instance.AddInfoBoxText(InfoSpeechesPriority.INFO_MESSAGE, Localization.Localize("ID_TUTORIAL_INFO_BOX_TITLE"), Localization.Localize("ID_SPEECH_BOX_PLYR_HALFETAPE"));
                        break;

                    case "ID_SPEECH_BOX_PLYR_SEVENTYFIVECENTETAPE":
                        GameplayUI.Instance.AddInfoBoxText(InfoSpeechesPriority.INFO_MESSAGE, Localization.Localize("ID_TUTORIAL_INFO_BOX_TITLE"), Localization.Localize("ID_SPEECH_BOX_PLYR_SEVENTYFIVECENTETAPE"));
                        break;

                    case "ID_SPEECH_BOX_ALL_FINAL10KMETAPE":
                        GameplayUI.Instance.AddInfoBoxText(InfoSpeechesPriority.INFO_MESSAGE, Localization.Localize("ID_TUTORIAL_INFO_BOX_TITLE"), Localization.Localize("ID_SPEECH_BOX_ALL_FINAL10KMETAPE"));
                        break;

                    case "ID_SPEECH_BOX_ALL_FINALKMETAPE":
                        GameplayUI.Instance.AddInfoBoxText(InfoSpeechesPriority.INFO_MESSAGE, Localization.Localize("ID_TUTORIAL_INFO_BOX_TITLE"), Localization.Localize("ID_SPEECH_BOX_ALL_FINALKMETAPE"));
                        break;
                }
            }

            if (gateData != null && GameplayUI.Instance != null) {
                // Gate texts name the current leader. Riders of the player team use the custom
                // name stored under their CyclistId; everyone else uses the static full name.
                Cyclist leader = this.Adapter.Cyclists[0];
                string leaderName = leader.data.TeamData.IsPlayerTeam ? Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[leader.data.StaticData.CyclistId] : leader.data.StaticData.FullName;
                if (GameplayController.Instance.IsMultiplayer) {
                     // In multiplayer the team's multiplayer name replaces it when it has at least
                     // two words, shortened to the first word plus the initial of the second, e.g.
                     // "Ab Cd Ef" becomes "Ab C."; a one-word name keeps the rider name.
                     string[] names = leader.Team.data.MultiplayerFacebookName.Split(' ');
                     if (names.Length > 1) {
                        leaderName = names[0] + " " + names[1].ToCharArray()[0] + ".";
                    }
                }

                switch (gateData.StaticData.Type) {
                    case EtapeGateType.GATE_TYPE_INTERMEDIATE_SPRINT:
                        GameplayUI.Instance.AddInfoBoxText(InfoSpeechesPriority.IMPORTANT_INFO_MESSAGE, Localization.Localize("ID_SPEECH_BOX_INTERMEDIATE_SPRINT_TITLE"), Localization.Localize("ID_SPEECH_BOX_ALL_INTERMEDIARYWIN").Replace("%s", leaderName.Replace(' ', Globals.GENERIC_TEXT_HARD_SPACE)));
                        break;

                    case EtapeGateType.GATE_TYPE_POLKA_HC:
                    case EtapeGateType.GATE_TYPE_POLKA_1:
                    case EtapeGateType.GATE_TYPE_POLKA_2:
                    case EtapeGateType.GATE_TYPE_POLKA_3:
                    case EtapeGateType.GATE_TYPE_POLKA_4:
                        GameplayUI.Instance.AddInfoBoxText(InfoSpeechesPriority.IMPORTANT_INFO_MESSAGE, Localization.Localize("ID_TUTORIAL_INFO_BOX_TITLE"), string.Format(Localization.Localize("ID_SPEECH_BOX_ALL_FIRSTRIDERSDOWN"), gateData.StaticData.Name, leaderName.Replace(' ', Globals.GENERIC_TEXT_HARD_SPACE)));
                        break;

                    case EtapeGateType.GATE_TYPE_FINISH_LINE:
                        GameplayUI.Instance.AddInfoBoxText(InfoSpeechesPriority.IMPORTANT_INFO_MESSAGE, Localization.Localize("ID_TUTORIAL_INFO_BOX_TITLE"), Localization.Localize("ID_SPEECH_BOX_ALL_RACEWIN").Replace("%s", leaderName.Replace(' ', Globals.GENERIC_TEXT_HARD_SPACE)));
                        // Setting this flag blocks every later message of the stage, including
                        // landmark and distance texts.
                        this.FinishLineMessageAdded = true;
                        break;

                    case EtapeGateType.GATE_TYPE_START_LINE:
                        string introMessage = string.Empty;

                        // Time-trial stages get a short intro naming team or solo format; other
                        // stages build a fuller intro from the start city, distance and a
                        // finish-type text.
                        if (this.Adapter.IsTeamTimeTrial) {
                            introMessage = Localization.Localize("ID_SPEECH_BOX_ALL_ETAPE_TIMETRIAL").Replace("%s", Localization.Localize("ID_ETAPETYPE_TIMETRIAL_TEAM"));
                        } else if (this.Adapter.IsTimeTrial && !this.Adapter.IsTeamTimeTrial) {
                            introMessage = Localization.Localize("ID_SPEECH_BOX_ALL_ETAPE_TIMETRIAL").Replace("%s", Localization.Localize("ID_ETAPETYPE_TIMETRIAL_SOLO"));
                        } else {
                            string finishTypeMessage = string.Empty;
                            switch (this.Adapter.Map.EtapeData.StaticData.FinishType) {
                                case EtapeFinishType.ETAPE_FINISH_FLAT:
                                default:
                                    finishTypeMessage = Localization.Localize("ID_ETAPE_DETAILS_FLAT");
                                    break;

                                case EtapeFinishType.ETAPE_FINISH_MEDIUM_MOUNTAIN:
                                    finishTypeMessage = Localization.Localize("ID_ETAPE_DETAILS_BUMPY");
                                    break;

                                case EtapeFinishType.ETAPE_FINISH_HIGH_MOUNTAIN:
                                    finishTypeMessage = Localization.Localize("ID_ETAPE_DETAILS_MOUNTAIN");
                                    break;
                            }

                            // EnvironmentType 6 replaces the finish-type text with the
                            // ID_ETAPE_DETAILS_PAVEMENT entry.
                            if (this.Adapter.Map.EtapeData.StaticData.EnvironmentType == 6) {
                                finishTypeMessage = Localization.Localize("ID_ETAPE_DETAILS_PAVEMENT");
                            } else if (this.Adapter.IsTeamTimeTrial) {
                                finishTypeMessage = Localization.Localize("ID_ETAPE_DETAILS_TEAM_TIME_TRIAL");
                            } else if (this.Adapter.IsTimeTrial && !this.Adapter.IsTeamTimeTrial) {
                                finishTypeMessage = Localization.Localize("ID_ETAPE_DETAILS_TIME_TRIAL");
                            }

                            // Both intro formats pass the same arguments except the first: the
                            // tournament name in multiplayer, the etape's tour id otherwise.
                            // Distance is converted by KilometersInMilesIfNecessary and printed
                            // with no decimals.
                            if (GameplayController.Instance.IsMultiplayer) {
                                introMessage = string.Format(Localization.Localize("ID_SPEECH_BOX_ALL_ETAPEINTROINFOS"),
                                Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentPlayed.Name,
                                this.Adapter.Map.EtapeData.StaticData.StartCity.Replace(' ', Globals.GENERIC_TEXT_HARD_SPACE),
                                Helpers.KilometersInMilesIfNecessary(this.Adapter.Map.EtapeData.StaticData.DistanceKM).ToString("0."),
                                finishTypeMessage,
                                Localization.Localize("ID_ETAPETYPE_REGULAR"));
                            } else {
                                introMessage = string.Format(Localization.Localize("ID_SPEECH_BOX_ALL_ETAPEINTROINFOS"),
                                this.Adapter.Map.EtapeData.StaticData.EtapeTourId.ToString(),
                                this.Adapter.Map.EtapeData.StaticData.StartCity.Replace(' ', Globals.GENERIC_TEXT_HARD_SPACE),
                                Helpers.KilometersInMilesIfNecessary(this.Adapter.Map.EtapeData.StaticData.DistanceKM).ToString("0."),
                                finishTypeMessage,
                                Localization.Localize("ID_ETAPETYPE_REGULAR"));
                            }
                        }
                        GameplayUI.Instance.AddInfoBoxText(InfoSpeechesPriority.INFO_MESSAGE, Localization.Localize("ID_TUTORIAL_INFO_BOX_TITLE"), introMessage);
                        break;

                    case EtapeGateType.GATE_TYPE_RESTOCK:
                        string restockMessage = string.Empty;
                        Cyclist firstCyclist = this.Adapter.Cyclists[0];
                        // When a player rider leads at the feed zone the restock description names
                        // that rider; otherwise the generic feed-zone text names the gate, or uses
                        // an empty string when the gate has no name.
                        if (firstCyclist is CyclistPlayer) {
                            restockMessage = Localization.Localize("ID_SPEECH_BOX_RESTOCK_DESC").Replace("%s", leaderName.Replace(' ', Globals.GENERIC_TEXT_HARD_SPACE));
                        } else {
                            restockMessage = Localization.Localize("ID_SPEECH_BOX_ALL_FEEDZONE").Replace("%s", gateData.StaticData.Name != null ? gateData.StaticData.Name.Replace(' ', Globals.GENERIC_TEXT_HARD_SPACE) : string.Empty);
                        }
                        GameplayUI.Instance.AddInfoBoxText(InfoSpeechesPriority.INFO_MESSAGE, Localization.Localize("ID_SPEECH_BOX_RESTOCK_TITLE"), restockMessage);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Builds a cyclist with no GameObject, flagged IsFake, stored only in the inactive id array.
    /// Player riders still join PlayerCyclists and may become PlayerLeader, but no inactive rider
    /// is added to a group or to Adapter.Cyclists.
    /// </summary>
    protected Cyclist CreateInactiveCyclistObject(CyclistData cyclistData, int assignedId, bool playerCyclist) {
        Cyclist cyclist = null;
        if (playerCyclist) {
            cyclist = new CyclistPlayer();
            cyclist.IsFake = true;

            this.Adapter.PlayerCyclists.Add(cyclist);
            // PlayerLeader changes only when this rider's data says it is the leader; otherwise
            // the previous value stays.
            this.Adapter.PlayerLeader = cyclistData.IsLeader() ? cyclist : this.Adapter.PlayerLeader;
        }
        else {
            cyclist = new CyclistNPC();
            cyclist.IsFake = true;
        }

        cyclist.data = cyclistData;
        cyclist.SetAssignedId(assignedId);
        CyclistsOrderedByIdInactives[assignedId] = cyclist;

        return cyclist;
    }

    /// <summary>
    /// Instantiates the cyclist prefab under cyclistsParent, adds the player or NPC component, and
    /// registers the rider in the peloton, Adapter.Cyclists and the active id array. Requires
    /// Groups[0] to exist, as Start guarantees.
    /// </summary>
    protected Cyclist CreateCyclistObject(CyclistData cyclistData, GameObject cyclistsParent, int assignedId, bool playerCyclist) {
        GameObject cyclistObject = (GameObject)GameObject.Instantiate(this.Adapter.CyclistPrefab);
        cyclistObject.name = "Cyclist - (" + cyclistData.TeamData.ShortName + ") - " + cyclistData.StaticData.FullName;
        cyclistObject.transform.parent = cyclistsParent.transform;

        Cyclist cyclist = null;
        if (playerCyclist) {
            cyclist = cyclistObject.AddComponent<CyclistPlayer>();
            this.Adapter.PlayerCyclists.Add(cyclist);
            this.Adapter.PlayerLeader = cyclistData.IsLeader() ? cyclist : this.Adapter.PlayerLeader;
        }
        else {
            cyclist = cyclistObject.AddComponent<CyclistNPC>();
        }

        cyclist.data = cyclistData;
        cyclist.SetAssignedId(assignedId);
        cyclist.Group = this.Adapter.Groups[0];
        this.Adapter.Groups[0].Cyclists.Add(cyclist);
        this.Adapter.Cyclists.Add(cyclist);
        CyclistsOrderedById[assignedId] = cyclist;

        return cyclist;
    }

    protected virtual void UpdateCyclists() {
        if (!this.Adapter.EtapeFinished) {
            List<Group> groups = GameplayController.Instance.Groups;

            // Update data pros per group
            if (Time.frameCount % 30 == 0) {
                foreach (Group g in groups) {
                    g.UpdateLaneInfo();
                }
            }

            float startUpdateTimestamp = Time.realtimeSinceStartup;
            // Visits every snapshot cyclist once per frame in a ring, starting just after the
            // index where the budget last ran out and ending on that index. Example with 5
            // cyclists and last index 2: order 3, 4, 0, 1, 2. With last index 4 the order is 0 to
            // 4 without wrapping.
            int index = (lastUpdatedCyclistIndex == ArrayCyclists.Length - 1) ? 0 : (lastUpdatedCyclistIndex + 1);
            int lastSkippedIndex = lastUpdatedCyclistIndex;
            bool updatesStopped = false;
            bool firstLoop = true;
            for (int i = index; i != lastSkippedIndex + 1 || firstLoop; ++i) {
                firstLoop = false;

                Cyclist cyclist = ArrayCyclists[i];
                // Cyclists reached after the time budget runs out are still called, but with true
                // passed in.
                cyclist.UpdateCyclist(updatesStopped);

                if (!updatesStopped) {
                    float timeDifference = Time.realtimeSinceStartup - startUpdateTimestamp;
                    // The first cyclist whose update pushes elapsed time past the budget becomes
                    // the new start point; if the budget never runs out, the index stays and the
                    // next frame starts from the same place.
                    if (timeDifference >= maximumCyclistUpdateTime) {
                        lastUpdatedCyclistIndex = i;
                        updatesStopped = true;
                    }
                }

                // At the array end the index wraps to 0 (after ++) unless the end index itself is
                // the stop point, which is what lets the loop reach the cyclists before the start.
                if (i == ArrayCyclists.Length - 1 && lastSkippedIndex < ArrayCyclists.Length - 1) {
                    i = -1;
                }
            }

            // Stops at the first unfinished cyclist; if all have finished, or the list is empty,
            // the stage is marked finished and Update starts its end timer.
            bool allFinished = true;
            foreach (Cyclist cyclist in this.Adapter.Cyclists) {
                allFinished = cyclist.Finished && allFinished;
                if (!allFinished) {
                    break;
                }
            }


            if (allFinished) {
                this.Adapter.EtapeFinished = true;
            }
        }
    }

    protected virtual void InstantiateCyclistsAndTeams() {

    }

    protected virtual void SetStartPositionOfCyclists() {

    }

    protected virtual void UpdateShownCyclistNames() { }

    protected virtual void UpdateCameraPosition() {
        this.Adapter.GameCamera.Update();
    }

    protected virtual void UpdateGroups() {
        // Counts down in fast-forward-scaled time, so at speed 2 regrouping happens every 2.5 real
        // seconds.
        this.GroupsUpdateTimer -= Time.deltaTime * GameplayController.Instance.GetFastForwardingSpeed();
        if (this.GroupsUpdateTimer <= 0) {
            this.GroupsUpdateTimer = 5.0F;

            // Groups are rebuilt from scratch, so the peloton reference is searched again; it
            // stays null when no group has type PELOTON.
            this.Adapter.Groups = GroupManager.UpdateGroups(this.Adapter.Groups, this.Adapter.Cyclists);
            this.Adapter.Peloton = null;
            foreach (Group group in this.Adapter.Groups) {
                if (group.Type == GroupType.PELOTON) {
                    this.Adapter.Peloton = group;
                    break;
                }
            }

            this.Adapter.MiniMap.UpdateGroups();
        }
    }

    protected virtual void UpdateVirtualYellowRanking(bool force) {

    }

    private bool FinishLineMessageAdded = false;
    private int LastHandledMessagesTileForFirstCyclist = 0;
    private int LastHandledMessagesTileForPlayerFirstCyclist = 0;

    /// <summary>
    /// Two cursors remember which road tiles have already produced messages, so each tile triggers
    /// its messages once even when a rider crosses several tiles in one frame.
    /// </summary>
    protected virtual void UpdateMessages() {
        if (GameplayUI.Instance == null) {
            return;
        }

        int firstCyclistTile = this.Adapter.Map.GetRoadTile(this.Adapter.Cyclists[0].Position.x);
        // Every tile the leader has passed since the last frame is checked for a gate and for one
        // distance milestone.
        for (int i = this.LastHandledMessagesTileForFirstCyclist; i < firstCyclistTile; ++i) {
            EtapeGateData gate = this.Adapter.Map.GetGate(i);

            EtapeMessageStaticData stageDistanceMessage = null;
            // Halfway and three-quarter marks are tile indices; with LengthInTiles 200 they are
            // tiles 100 and 150. Because of the else-if chain at most one milestone fires per
            // tile, the fraction checks winning.
            if (i == (int)(this.Adapter.Map.LengthInTiles * 0.5f)) {
                stageDistanceMessage = new EtapeMessageStaticData();
                stageDistanceMessage.LocalizationTag = "ID_SPEECH_BOX_PLYR_HALFETAPE";
            } else if (i == (int)(this.Adapter.Map.LengthInTiles * 0.75f)) {
                stageDistanceMessage = new EtapeMessageStaticData();
                stageDistanceMessage.LocalizationTag = "ID_SPEECH_BOX_PLYR_SEVENTYFIVECENTETAPE";
            } else if (this.Adapter.Map.SceneDistanceInKmOrMiles(this.Adapter.Map.GetTileDistance(i)) < Helpers.KilometersInMilesIfNecessary(this.Adapter.Map.EtapeData.StaticData.DistanceKM) - 10 && this.Adapter.Map.SceneDistanceInKmOrMiles(this.Adapter.Map.GetTileDistance(i + 1)) >= Helpers.KilometersInMilesIfNecessary(this.Adapter.Map.EtapeData.StaticData.DistanceKM) - 10) {
                stageDistanceMessage = new EtapeMessageStaticData();
                stageDistanceMessage.LocalizationTag = "ID_SPEECH_BOX_ALL_FINAL10KMETAPE";
            } else if (this.Adapter.Map.SceneDistanceInKmOrMiles(this.Adapter.Map.GetTileDistance(i)) < Helpers.KilometersInMilesIfNecessary(this.Adapter.Map.EtapeData.StaticData.DistanceKM) - 1 && this.Adapter.Map.SceneDistanceInKmOrMiles(this.Adapter.Map.GetTileDistance(i + 1)) >= Helpers.KilometersInMilesIfNecessary(this.Adapter.Map.EtapeData.StaticData.DistanceKM) - 1) {
                stageDistanceMessage = new EtapeMessageStaticData();
                stageDistanceMessage.LocalizationTag = "ID_SPEECH_BOX_ALL_FINALKMETAPE";
            }

            this.AddMessages(null, gate, stageDistanceMessage);
        }

        this.LastHandledMessagesTileForFirstCyclist = firstCyclistTile;

        // Landmark messages follow the foremost player rider rather than the race leader.
        int firstPlayerCyclistTile = this.Adapter.Map.GetRoadTile(this.Adapter.PlayerCyclists[0].Position.x);
        for (int i = this.LastHandledMessagesTileForPlayerFirstCyclist; i < firstPlayerCyclistTile; ++i) {
            EtapeMessageStaticData message = this.Adapter.Map.GetMessage(i);
            this.AddMessages(message, null, null);
        }

        this.LastHandledMessagesTileForPlayerFirstCyclist = firstPlayerCyclistTile;
    }

    protected virtual void UpdateSounds() { }

    protected virtual void SetSceneToLoadAfterStageFinished() { }

    protected virtual IEnumerator StageFinished() {
        // The tour advances only when the finished stage is both the current one and the selected
        // one, so replaying an earlier stage leaves CurrentEtapeId alone. A listed tour id also
        // turns on the rest day.
        if (this.Adapter.Map.EtapeData.StaticData.EtapeId == Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId && Singleton<GameDataManager>.Instance.SingleplayerStateData.SelectedEtapeId == Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId) {
            if (Globals.REST_DAY_AFTER_STAGES.Contains(this.Adapter.Map.EtapeData.StaticData.EtapeTourId)) {
                Singleton<GameDataManager>.Instance.SingleplayerStateData.RestDayEnabled = true;
            }

            Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId++;
        }

        // With performance optimisation on, each AI team computes values for its inactive cyclists
        // and each of them gets StageFinished before rankings are shown.
        if (Singleton<Controller>.Instance.ShouldOptimizePerformance) {
            List<Team> allTeams = GameplayController.Instance.Teams;
            foreach (var t in allTeams) {
                if (!t.data.IsPlayerTeam) {

                    t.CalculateValuesForInactives();

                    foreach (var c in t.InactiveCyclists) {
                        c.StageFinished();
                    }
                }
            }
            yield return null;
        }

        // The yields between steps spread the end-of-stage work over several frames.
        GameplayUI.Instance.ShowEndRanking();
        yield return null;
        this.HandlingCyclistJerseys();
        this.HandlingEnergyAtStateEnd();
        this.HandlingTourObjectives();
        this.HandlingChallenges();

        // flurry stuff
        Singleton<FlurryDataHelper>.Instance.StagesPlayed++;
        Singleton<FlurryDataHelper>.Instance.StagesPlayedThisSession++;
        Singleton<FlurryDataHelper>.Instance.AddedEnergyToCyclist = false;
        if (Adapter.Map.EtapeData.StaticData.Type != EtapeType.ETAPE_TIME_TRIAL && Adapter.Map.EtapeData.StaticData.Type != EtapeType.ETAPE_TEAM_TIME_TRIAL) {
            Singleton<FlurryDataHelper>.Instance.SetLastStageBest();
        }


        // 3 dimensional events - cardio status + energy status + distributions
        Dictionary<string, string> param = new Dictionary<string, string>();
        // Heartbeat times fill slots from 0 upward and energy times from slot 7 upward, summed
        // over all player cyclists. Every ratio below is divided by slot 6; e.g. slot 5 = 30 and
        // slot 6 = 120 gives "0.25" for green.
        float[] timesSum = new float[12];
        foreach (CyclistPlayer cp in this.Adapter.PlayerCyclists) {
            for (int i = 0; i < cp.riderTimeOnDifferentHeartbeats.Length; i++) {
                timesSum[i] += cp.riderTimeOnDifferentHeartbeats[i];
            }
            for (int i = 0; i < cp.riderTimeOnDifferentEnergy.Length; i++) {
                timesSum[i + 7] += cp.riderTimeOnDifferentEnergy[i];
            }
        }
        param.Add("green", (timesSum[5] / timesSum[6]).ToString("0.00"));
        param.Add("yellow", (timesSum[4] / timesSum[6]).ToString("0.00"));
        param.Add("orange", (timesSum[3] / timesSum[6]).ToString("0.00"));
        param.Add("red", (timesSum[2] / timesSum[6]).ToString("0.00"));
        param.Add("pink", (timesSum[1] / timesSum[6]).ToString("0.00"));
        param.Add("purple", (timesSum[0] / timesSum[6]).ToString("0.00"));
        FlurryPluginManager.LogEvent("cardio_status", param);

        param.Clear();
        param.Add("81-100", (timesSum[7] / timesSum[6]).ToString("0.00"));
        param.Add("61-80", (timesSum[8] / timesSum[6]).ToString("0.00"));
        param.Add("41-60", (timesSum[9] / timesSum[6]).ToString("0.00"));
        param.Add("21-40", (timesSum[10] / timesSum[6]).ToString("0.00"));
        param.Add("0-20", (timesSum[11] / timesSum[6]).ToString("0.00"));
        FlurryPluginManager.LogEvent("energy_status", param);

        // Stage
        param.Clear();
        param.Add("energy_used", Singleton<FlurryDataHelper>.Instance.GetEnergyConsumption().ToString());
        param.Add("food_used", Singleton<FlurryDataHelper>.Instance.FoodUsed.ToString());
        // The info-time index and the stage number in the event name are both derived from
        // CurrentEtapeId, which may already have been incremented above.
        param.Add("info_time", Singleton<FlurryDataHelper>.Instance.InfoTimes[Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId - Singleton<GameDataManager>.Instance.GetNumberOfTutorialEtapes() - 2].ToString("0"));
        param.Add("jerseys_owned", Singleton<FlurryDataHelper>.Instance.GetJerseysMatrix());
        param.Add("upgrade_lvl_sum", Singleton<GameDataManager>.Instance.BikeStaticData.GetSumOfAllLevels(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData).ToString());
        param.Add("water_used", Singleton<FlurryDataHelper>.Instance.WaterBottlesUsed.ToString());
        param.Add("challenges_acquired", Singleton<FlurryDataHelper>.Instance.StageChallengesAcquired.ToString());
        param.Add("objectives_acquired", Singleton<FlurryDataHelper>.Instance.StageObjectivesAcquired.ToString());
        FlurryPluginManager.LogEvent("tourStage" + (Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId - 4 - 1).ToString() + "_finished", param);

        // Tour
        param.Clear();
        // The tour-end event fires when CurrentEtapeId minus 5 equals the number of normal etapes.
        // Tour counters reset only then, and the first-finish event is sent only once.
        if (Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId - 4 - 1 == Singleton<GameDataManager>.Instance.GetNumberOfNormalEtapes()) {
            param.Add("challenges_acquired", Singleton<FlurryDataHelper>.Instance.TourChallengesAcquired.ToString());
            param.Add("objectives_acquired", Singleton<FlurryDataHelper>.Instance.TourObjectivesAcquired.ToString());
            if (!Singleton<FlurryDataHelper>.Instance.FirstTourFinished) {
                FlurryPluginManager.LogEvent("tour_finish_first", param);
                Singleton<FlurryDataHelper>.Instance.FirstTourFinished = true;
            }
            param.Add("upgrade_lvl_frames", Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(BikePartType.FRAME).ToString());
            param.Add("upgrade_lvl_handlebars", Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(BikePartType.HANDLEBAR).ToString());
            param.Add("upgrade_lvl_pedals", Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(BikePartType.PEDAL).ToString());
            param.Add("upgrade_lvl_shifters", Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(BikePartType.SHIFTER).ToString());
            param.Add("upgrade_lvl_wheels", Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(BikePartType.WHEEL).ToString());
            param.Add("jerseys_owned", Singleton<FlurryDataHelper>.Instance.GetJerseysMatrix());

            FlurryPluginManager.LogEvent("tour_finish", param);

            Singleton<FlurryDataHelper>.Instance.TourChallengesAcquired = 0;
            Singleton<FlurryDataHelper>.Instance.TourObjectivesAcquired = 0;
        }

        // Info times are reset every stage, after their value has been logged.
        Singleton<FlurryDataHelper>.Instance.ResetInfoTimes();

        this.HandlingSocial();
        yield return null;

        // Same condition as the tour-end analytics check: finishing the last normal etape clears
        // TourStarted before saving.
        bool resetTour = Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId - 1 - 4 == Singleton<GameDataManager>.Instance.GetNumberOfNormalEtapes();
        if (resetTour) {
            Singleton<GameDataManager>.Instance.SingleplayerStateData.TourStarted = false;
        }

        // Both state objects are saved before the scene is torn down.
        Singleton<GameDataManager>.Instance.SingleplayerStateData.SaveDynamicData();
        yield return null;
        Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
        yield return null;

        // Map and cyclists are deactivated before the camera stops and the map is destroyed; the
        // cyclists' shared parent is reached through Cyclists[0].
        this.Adapter.Map.gameObject.SetActive(false);
        yield return null;
        this.Adapter.Cyclists[0].transform.parent.gameObject.SetActive(false);
        yield return null;
        this.Adapter.GameCamera.Stop();
        UnityEngine.Object.DestroyImmediate(this.Adapter.Map);
        yield return null;

        GC.Collect();
        yield return null;
    }

    public virtual void Quit() {
        // Dynamic state is reloaded from storage before leaving the scene.
        Singleton<GameDataManager>.Instance.SingleplayerStateData.LoadDynamicData();
        Singleton<GameDataManager>.Instance.PlayerStateData.LoadDynamicData();

        Singleton<NotificationManager>.Instance.ClearNotificationQueue();

        // Unpausing puts Time.timeScale back to 1; timeScale is global in Unity and would
        // otherwise carry the paused value into the loading scene.
        GameplayController.Instance.Pause(false);
        // Subclasses choose the follow-up scene here, before the Loading scene is requested.
        this.SetSceneToLoadAfterStageFinished();

        Singleton<SoundManager>.Instance.StopAllMusics();
        SceneRedirector.LoadScene("Loading");
    }

    protected virtual void HandlingCyclistJerseys() {

    }

    protected virtual void HandlingEnergyAtStateEnd() {
        // The player's energy pool is set to 12 and every non-player tour team gets 12 points
        // assigned automatically.
        Singleton<GameDataManager>.Instance.SingleplayerStateData.EnergyPointsAvailable = 12;

        foreach (TeamData team in Singleton<GameDataManager>.Instance.SingleplayerStateData.TourTeams) {
            if (!team.IsPlayerTeam) {
                GameDataManager.AutoAssignCyclistEnergy(team, 12);
            }
        }
    }

    protected virtual void HandlingTourObjectives() {

    }

    protected virtual void HandlingChallenges() {

    }

    /// <summary>
    /// Passes one cyclist's jersey and stage indices to the challenge manager; tutorial and
    /// multiplayer stages are skipped.
    /// </summary>
    protected void HandleSingleCyclistChallenges(
        CyclistData cyclistData,
        int yellowIndex,
        int polkaIndex,
        int greenIndex,
        int whiteIndex,
        int stageIndex) {

        if (this.Adapter.IsTutorial || this.Adapter.IsMultiplayer) {
            return;
        }

        Singleton<GameDataManager>.Instance.PlayerStateData.ChallengeManager.CheckChallengesRelatedToFinishingStage(cyclistData, yellowIndex, polkaIndex, greenIndex, whiteIndex, stageIndex);
    }

    private void HandlingSocial() {
        if (!Adapter.IsTutorial && !Adapter.IsMultiplayer) {
            // The best stage time is the lowest finishing time among player cyclists, found
            // through each rider's position in the finish-line ranking. Starting from
            // float.MaxValue means an empty player list keeps MaxValue.
            float raceResult = float.MaxValue;
            // Green and polka results are the highest points of any rider in the player team.
            float greenResult = Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists.OrderByDescending(c => c.GreenPoints).ToList()[0].GreenPoints;
            float polkaResult = Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists.OrderByDescending(c => c.PolkaPoints).ToList()[0].PolkaPoints;
            foreach (var c in Adapter.PlayerCyclists) {
                float time = Adapter.Map.FinishingLine.Data.CyclistsTime[Adapter.Map.FinishingLine.Data.Ranking.IndexOf(c.AssignedId)];

                if (raceResult > time) {
                    raceResult = time;
                }
            }


            // The score to send is stored in seconds before the leaderboard scaling.
            GameplayController.Instance.ScoreToSend = raceResult;

            // Leaderboard times are sent as whole milliseconds, e.g. 3600.5 becomes 3600500.
            // MaxValue times 1000 overflows to infinity, so the range check skips a missing time.
            raceResult *= 1000;
            if (raceResult > 0 && raceResult < float.MaxValue) {
                Singleton<SocialManager>.Instance.ReportLeaderboardScore((long)raceResult, JerseyType.UNKNOWN, Adapter.Map.EtapeData.StaticData.EtapeTourId);
            }
            if (greenResult > 0) {
                Singleton<SocialManager>.Instance.ReportLeaderboardScore((long)greenResult, JerseyType.GREEN);
            }
            if (polkaResult > 0) {
                Singleton<SocialManager>.Instance.ReportLeaderboardScore((long)polkaResult, JerseyType.POLKA);
            }

            // Only after the last normal etape are the best individual total time and the sum of
            // all team totals also reported, both as milliseconds and only when positive.
            if (Adapter.Map.EtapeData.StaticData.EtapeTourId == Singleton<GameDataManager>.Instance.GetNumberOfNormalEtapes()) {
                float timeResult = Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists.OrderBy(c => c.TotalTime).ToList()[0].TotalTime;
                float teamResult = 0;
                foreach (CyclistData c in Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists) {
                    teamResult += c.TotalTime;
                }

                timeResult *= 1000;
                teamResult *= 1000;

                if (timeResult > 0) {
                    Singleton<SocialManager>.Instance.ReportLeaderboardScore((long)timeResult, JerseyType.YELLOW);
                }
                if (teamResult > 0) {
                    Singleton<SocialManager>.Instance.ReportLeaderboardScore((long)teamResult, JerseyType.TEAM);
                }
            }
        }
    }
}
