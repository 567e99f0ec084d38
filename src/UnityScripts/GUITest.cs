/*
 * Draws a test panel of buttons and sends calls to a backend service layer, showing the latest
 * reply on screen. Start makes sure the object carries a WWWRequest component and gives it to the
 * shared ServiceManager if none is registered yet. OnGUI draws a result area and rows of buttons
 * grouped by service area. Each button sends one service call with fixed arguments and two
 * callbacks that log the reply and copy it into the static ResultString, which the result area
 * redraws. Some buttons read the current session. Two replies store IDs in static fields that
 * later buttons send, so the order of clicks matters.
 */
using UnityEngine;

/// <summary>
/// ExecuteInEditMode makes Unity run Start and OnGUI in the editor outside play mode, so the panel
/// draws, and its buttons can send requests, while the scene is being edited.
/// </summary>
[ExecuteInEditMode]
public class GUITest : MonoBehaviour {
    /// <summary>
    /// Shared by every instance and written by every response callback. The text area at the top
    /// reads it on each OnGUI pass, so whichever request finished last, success or error, is what
    /// stays on screen. It starts empty, so the area is blank until the first reply arrives.
    /// </summary>
    public static string ResultString = string.Empty;
    /// <summary>
    /// Copied from ServiceManager.BaseURL once, when the class's static fields are first
    /// initialized. Later changes to BaseURL do not reach it; the Universal row's first text field
    /// edits this copy instead.
    /// </summary>
    public static string HttpHostString = ServiceManager.BaseURL;

    /// <summary>
    /// The path the Universal button sends. It can be changed at run time in the second text field
    /// of the row at y 210.
    /// </summary>
    public static string WebServiceString = "/version";
    /// <summary>
    /// Filled only by response callbacks: AccountIDString by Get acc. info and LeaderboardIDString
    /// by Create l.board. Both stay null until those calls succeed. Later buttons send whatever
    /// these fields hold at the moment of the click.
    /// </summary>
    public static string AccountIDString, LeaderboardIDString;

    /// <summary>
    /// Runs before the first OnGUI of this component. With ExecuteInEditMode it also runs when the
    /// object is loaded in the editor.
    /// </summary>
    private void Start() {
        // Looks up the component by its type name string and adds one only when it is missing.
        // This keeps a second Start on the same object from stacking another WWWRequest.
        if (GetComponent("WWWRequest") == null) {
            gameObject.AddComponent("WWWRequest");
        }

        // Registers this object's WWWRequest with the shared ServiceManager only if no request
        // script is set yet, so an existing one is kept. The lookup runs after the add above, so
        // it finds the component. The as cast yields null if the named component is not a
        // WWWRequest.
        if (ServiceManager.Instance.RequestScript == null) {
            ServiceManager.Instance.RequestScript = GetComponent("WWWRequest") as WWWRequest;
        }
    }

    /// <summary>
    /// Unity can call OnGUI several times per frame, once per GUI event. GUI.Button returns true
    /// only during the event that completes a click, so each click sends exactly one request.
    /// Buttons use fixed pixel Rects: rows at y 250 to 550 in steps of 50, and columns at x 0 to
    /// 660 in steps of 110. Each button is 100 wide, which leaves 10 pixels between buttons and
    /// ends the last column at x 760, inside the 800-wide result area.
    /// </summary>
    private void OnGUI() {
        // The text this returns is thrown away, so anything typed here is lost. The next pass
        // redraws ResultString as it stands.
        GUI.TextArea(new Rect(0, 0, 800, 200), ResultString);

        #region Account
        // Every callback pair in this method follows one pattern: log the reply through ToString,
        // then copy the same text, prefixed with success or error, into ResultString. The first
        // lambda argument is not used anywhere in this class.
        if (GUI.Button(new Rect(0, 250, 100, 25), "Login")) {
            AccountServices.Login(
                (s, response) => {
                    Debug.Log("success: " + response.ToString());
                    ResultString = "success: " + response.ToString();
                },
                (s, response) => {
                    Debug.Log("error: " + response.ToString());
                    ResultString = "error: " + response.ToString();
                },
                "tester2@test.com",
                "secret"
                );
        }

        // Sends a provider name, five empty strings, a version string and a null last argument.
        // AccountServices.Connect receives them as they stand.
        if (GUI.Button(new Rect(110, 250, 100, 25), "Connect")) {
            AccountServices.Connect(
                (s, response) => {
                    Debug.Log("success: " + response.ToString());
                    ResultString = "success: " + response.ToString();
                },
                (s, response) => {
                    Debug.Log("error: " + response.ToString());
                    ResultString = "error: " + response.ToString();
                },
                "facebook",
                string.Empty, string.Empty, string.Empty, string.Empty, string.Empty
                , "2.0"
                , null
                );
        }

        // Only the two callbacks are passed, and no session check is made here. The call is sent
        // whether or not a session exists.
        if (GUI.Button(new Rect(220, 250, 100, 25), "Logout")) {
            AccountServices.Logout(
                (s, response) => {
                    Debug.Log("success: " + response.ToString());
                    ResultString = "success: " + response.ToString();
                },
                (s, response) => {
                    Debug.Log("error: " + response.ToString());
                    ResultString = "error: " + response.ToString();
                }
                );
        }

        // Sends fixed account details. A second click resends the same details, and the second
        // reply replaces the first in the result area.
        if (GUI.Button(new Rect(330, 250, 100, 25), "Register")) {
            AccountServices.Register(
                (s, response) => {
                    Debug.Log("success: " + response.ToString());
                    ResultString = "success: " + response.ToString();
                },
                (s, response) => {
                    Debug.Log("error: " + response.ToString());
                    ResultString = "error: " + response.ToString();
                },
                "test2",
                "tester2@test.com",
                "secret",
                "test"
                , "male"
                );
        }

        // Like the other account buttons, this sends fixed values on every click.
        if (GUI.Button(new Rect(440, 250, 100, 25), "Reset Pass")) {
            AccountServices.ResetPassword(
                (s, response) => {
                    Debug.Log("success: " + response.ToString());
                    ResultString = "success: " + response.ToString();
                },
                (s, response) => {
                    Debug.Log("error: " + response.ToString());
                    ResultString = "error: " + response.ToString();
                },
                "tester@test.com",
                "secret");
        }

        // Passes the two password arguments in the order shown. Swapping them changes which value
        // ChangePassword receives as the current one and which as the new one.
        if (GUI.Button(new Rect(550, 250, 100, 25), "Change Pass")) {
            AccountServices.ChangePassword(
                (s, response) => {
                    Debug.Log("success: " + response.ToString());
                    ResultString = "success: " + response.ToString();
                },
                (s, response) => {
                    Debug.Log("error: " + response.ToString());
                    ResultString = "error: " + response.ToString();
                },
                "secret",
                "testpassword2"
                );
        }

        // The null check is needed because the call reads CurrentSession.AccountID. Without it, a
        // click before any session exists would throw inside OnGUI instead of showing the
        // no-session message.
        if (GUI.Button(new Rect(660, 250, 100, 25), "Get acc. info")) {
            if (ServiceManager.Instance.CurrentSession != null) {
                AccountServices.GetAccountInfo(
                    (s, response) => {
                        Debug.Log("success: " + response.ToString());
                        ResultString = "success: " + response.ToString();
                        // Saves the returned account ID for Do Friend Req. and Accept Req., which
                        // put AccountIDString into their request objects. Until this runs, those
                        // buttons send a null ID.
                        AccountIDString = response.AccountID;
                    },
                    (s, response) => {
                        Debug.Log("error: " + response.ToString());
                        ResultString = "error: " + response.ToString();
                    },
                    ServiceManager.Instance.CurrentSession.AccountID,
                    0
                    );
            }
            else {
                Debug.Log("There is no session");
                ResultString = "There is no session";
            }
        }
        #endregion

        // GUI.TextArea returns the text after this event's edits. Writing it back to the static
        // field is what keeps typed changes; without the assignment, the next pass would redraw
        // the old value. The two fields are 200 wide, at x 110 and 310, to the right of the
        // Universal button.
        HttpHostString = GUI.TextArea(new Rect(110, 210, 200, 25), HttpHostString);
        WebServiceString = GUI.TextArea(new Rect(310, 210, 200, 25), WebServiceString);
        // Sends a GET to whatever host and path are currently typed in the two fields. It goes
        // through ServiceManager.Instance directly rather than a service class, so any path can be
        // tried without its own button.
        if (GUI.Button(new Rect(0, 210, 100, 25), "Universal")) {
            ServiceManager.Instance.ProcessRequest(
                (s, response) => {
                    Debug.Log("success: " + response.ToString());
                    ResultString = "success: " + response.ToString();
                },
                (s, response) => {
                    Debug.Log("error: " + response.ToString());
                    ResultString = "error: " + response.ToString();
                },
                WebServiceString
                , null
                , true
                , "GET",
                HttpHostString);
        }

        #region Achieve
        // Each of the three KeyValue arrays holds one entry keyed by the language code eng. The
        // other arguments are passed as they stand.
        if (GUI.Button(new Rect(0, 300, 100, 25), "Create achive")) {
            AchievementServices.Create(
                (s, response) => {
                    Debug.Log("success: " + response.ToString());
                    ResultString = "success: " + response.ToString();
                },
                (s, response) => {
                    Debug.Log("error: " + response.ToString());
                    ResultString = "error: " + response.ToString();
                },
                "APPLICATION_ID_PLACEHOLDER",
                "7",
                new KeyValue[] { new KeyValue("eng", "Win3") },
                new KeyValue[] { new KeyValue("eng", "You should win3.") },
                new KeyValue[] { new KeyValue("eng", "You won3.") },
                10,
                false
                );
        }

        // Unlock and Lock below send the same achievement ID string, so both act on one
        // achievement.
        if (GUI.Button(new Rect(110, 300, 100, 25), "Unlock achieve")) {
            AchievementServices.Unlock(
                (s, response) => {
                    Debug.Log("success: " + response.ToString());
                    ResultString = "success: " + response.ToString();
                },
                (s, response) => {
                    Debug.Log("error: " + response.ToString());
                    ResultString = "error: " + response.ToString();
                },
                "5");
        }

        if (GUI.Button(new Rect(220, 300, 100, 25), "Lock achieve")) {
            AchievementServices.Lock(
                (s, response) => {
                    Debug.Log("success: " + response.ToString());
                    ResultString = "success: " + response.ToString();
                },
                (s, response) => {
                    Debug.Log("error: " + response.ToString());
                    ResultString = "error: " + response.ToString();
                },
                "5");
        }

        // Reads ApplicationID from the session, so it needs the same null check as Get acc. info.
        // The achievement ID sent is fixed.
        if (GUI.Button(new Rect(330, 300, 100, 25), "Delete achieve")) {
            if (ServiceManager.Instance.CurrentSession != null) {
                AchievementServices.DeleteAchievement(
                    (s, response) => {
                        Debug.Log("success: " + response.ToString());
                        ResultString = "success: " + response.ToString();
                    },
                    (s, response) => {
                        Debug.Log("error: " + response.ToString());
                        ResultString = "error: " + response.ToString();
                    },
                    ServiceManager.Instance.CurrentSession.ApplicationID,
                    "4");
            }
            else {
                Debug.Log("There is no session");
                ResultString = "There is no session";
            }
        }

        // Sends both the application ID and the account ID of the current session, so they always
        // come from the same session.
        if (GUI.Button(new Rect(440, 300, 100, 25), "Get achieve")) {
            if (ServiceManager.Instance.CurrentSession != null) {
                AchievementServices.GetAchievements(
                    (s, response) => {
                        Debug.Log("success: " + response.ToString());
                        ResultString = "success: " + response.ToString();
                    },
                    (s, response) => {
                        Debug.Log("error: " + response.ToString());
                        ResultString = "error: " + response.ToString();
                    },
                    ServiceManager.Instance.CurrentSession.ApplicationID,
                    ServiceManager.Instance.CurrentSession.AccountID,
                    true);
            }
            else {
                Debug.Log("There is no session");
                ResultString = "There is no session";
            }
        }
        #endregion

        #region Apps
        // Registers an application under a fixed name. Update app below targets a fixed
        // application ID string, not the ID a Register reply returns.
        if (GUI.Button(new Rect(0, 350, 100, 25), "Register app")) {
            ApplicationServices.Register(
                (s, response) => {
                    Debug.Log("success: " + response.ToString());
                    ResultString = "success: " + response.ToString();
                },
                (s, response) => {
                    Debug.Log("error: " + response.ToString());
                    ResultString = "error: " + response.ToString();
                },
                "TestName9",
                "TestDescription",
                "desktop",
                "none"
                );
        }

        if (GUI.Button(new Rect(110, 350, 100, 25), "Update app")) {
            ApplicationServices.Update(
                (s, response) => {
                    Debug.Log("success: " + response.ToString());
                    ResultString = "success: " + response.ToString();
                },
                (s, response) => {
                    Debug.Log("error: " + response.ToString());
                    ResultString = "error: " + response.ToString();
                },
                "APPLICATION_ID_2_PLACEHOLDER",
                "TestName7",
                "TestDescription2",
                "desktop"
                );
        }

        // AddUser, UpdateUserRole, DeleteUser and PromoteUser all send the same fixed application
        // ID string. The user values and ID strings they pass are sent unchanged.
        if (GUI.Button(new Rect(220, 350, 100, 25), "Add User")) {
            ApplicationServices.AddUser(
                (s, response) => {
                    Debug.Log("success: " + response.ToString());
                    ResultString = "success: " + response.ToString();
                },
                (s, response) => {
                    Debug.Log("error: " + response.ToString());
                    ResultString = "error: " + response.ToString();
                },
                "APPLICATION_ID_PLACEHOLDER",
                "administrator",
                "admin",
                "admin@admin.com"
                );
        }

        if (GUI.Button(new Rect(330, 350, 100, 25), "Update Role")) {
            ApplicationServices.UpdateUserRole(
                (s, response) => {
                    Debug.Log("success: " + response.ToString());
                    ResultString = "success: " + response.ToString();
                },
                (s, response) => {
                    Debug.Log("error: " + response.ToString());
                    ResultString = "error: " + response.ToString();
                },
                "APPLICATION_ID_PLACEHOLDER",
                "ec5169de378c11e1ad3912313b050c9b",
                "administrator"
                );
        }
        if (GUI.Button(new Rect(440, 350, 100, 25), "Delete user")) {
            ApplicationServices.DeleteUser(
                (s, response) => {
                    Debug.Log("success: " + response.ToString());
                    ResultString = "success: " + response.ToString();
                },
                (s, response) => {
                    Debug.Log("error: " + response.ToString());
                    ResultString = "error: " + response.ToString();
                },
                "APPLICATION_ID_PLACEHOLDER",
                "9ee5edcc0df211e2b1fb12313b0048b2"
                );
        }

        if (GUI.Button(new Rect(550, 350, 100, 25), "Promote user")) {
            ApplicationServices.PromoteUser(
                (s, response) => {
                    Debug.Log("success: " + response.ToString());
                    ResultString = "success: " + response.ToString();
                },
                (s, response) => {
                    Debug.Log("error: " + response.ToString());
                    ResultString = "error: " + response.ToString();
                },
                "APPLICATION_ID_PLACEHOLDER",
                "9ee5edcc0df211e2b1fb12313b0048b2"
                );
        }

        // Passes only the callbacks; no filter arguments are sent from here.
        if (GUI.Button(new Rect(660, 350, 100, 25), "Get apps")) {
            ApplicationServices.GetApplications(
                (s, response) => {
                    Debug.Log("success: " + response.ToString());
                    ResultString = "success: " + response.ToString();
                },
                (s, response) => {
                    Debug.Log("error: " + response.ToString());
                    ResultString = "error: " + response.ToString();
                }
                );
        }
        #endregion

        #region Leaderboards
        // The title array is built before the session check, with one entry under eng. It is used
        // only when a session exists.
        if (GUI.Button(new Rect(0, 400, 100, 25), "Create l.board")) {
            KeyValue[] Texts = new KeyValue[1];
            Texts[0] = new KeyValue("eng", "BestTime");
            if (ServiceManager.Instance.CurrentSession != null) {
                LeaderboardServices.Create(
                    (s, response) => {
                        Debug.Log("success: " + response.ToString());
                        ResultString = "success: " + response.ToString();
                        // Stores the new leaderboard's ID so Post score and Get l.b. scores act on
                        // it. Each successful create replaces the stored ID, so those buttons use
                        // the most recently created leaderboard.
                        LeaderboardIDString = response.LeaderboardID;
                    },
                    (s, response) => {
                        Debug.Log("error: " + response.ToString());
                        ResultString = "error: " + response.ToString();
                    },
                    ServiceManager.Instance.CurrentSession.ApplicationID,
                    Texts,
                    "asc",
                    true,
                    true
                    );
            }
            else {
                Debug.Log("There is no session");
                ResultString = "There is no session";
            }
        }

        if (GUI.Button(new Rect(110, 400, 100, 25), "Post score")) {
            // No session check here. This sends LeaderboardIDString as it stands, which is null
            // until Create l.board succeeds in this run, together with a score of 1.
            LeaderboardServices.PostScore(
                (s, response) => {
                    Debug.Log("success: " + response.ToString());
                    ResultString = "success: " + response.ToString();
                },
                (s, response) => {
                    Debug.Log("error: " + response.ToString());
                    ResultString = "error: " + response.ToString();
                },
                LeaderboardIDString,
                1
                );
        }

        if (GUI.Button(new Rect(220, 400, 100, 25), "Get l.boards")) {
            if (ServiceManager.Instance.CurrentSession != null) {
                // Sends the session's application ID, followed by the remaining arguments
                // unchanged.
                LeaderboardServices.GetLeaderboards(
                    (s, response) => {
                        Debug.Log("success: " + response.ToString());
                        ResultString = "success: " + response.ToString();
                    },
                    (s, response) => {
                        Debug.Log("error: " + response.ToString());
                        ResultString = "error: " + response.ToString();
                    },
                    ServiceManager.Instance.CurrentSession.ApplicationID,
                    -1,
                    -1,
                    null
                    );
            }
            else {
                Debug.Log("There is no session");
                ResultString = "There is no session";
            }
        }

        // Like Post score, this depends on LeaderboardIDString having been set by an earlier
        // Create l.board, and sends null otherwise.
        if (GUI.Button(new Rect(330, 400, 100, 25), "Get l.b. scores")) {
            LeaderboardServices.GetLeaderboardScores(
                (s, response) => {
                    Debug.Log("success: " + response.ToString());
                    ResultString = "success: " + response.ToString();
                },
                (s, response) => {
                    Debug.Log("error: " + response.ToString());
                    ResultString = "error: " + response.ToString();
                },
                LeaderboardIDString,
                null,
                -1,
                -1
                );
        }
        #endregion

        #region Notification
        if (GUI.Button(new Rect(0, 450, 100, 25), "Notification")) {
            // Passes 0, 20 and two false flags straight through to the service. The reply is shown
            // the same way as every other button's.
            BelviniaNotificationServices.GetNotifications(
                  (s, response) => {
                      Debug.Log("success: " + response.ToString());
                      ResultString = "success: " + response.ToString();
                  },
                  (s, response) => {
                      Debug.Log("error: " + response.ToString());
                      ResultString = "error: " + response.ToString();
                  }
                , 0
                , 20
                , false
                , false
                );
        }

        if (GUI.Button(new Rect(110, 450, 100, 25), "Push N. Regist.")) {
            // Sends a platform string, a three-entry string array and a language code, all fixed.
            PushNotificationServices.Registration(
                  (s, response) => {
                      Debug.Log("success: " + response.ToString());
                      ResultString = "success: " + response.ToString();
                  },
                  (s, response) => {
                      Debug.Log("error: " + response.ToString());
                      ResultString = "error: " + response.ToString();
                  }
                , "android"
                , new string[] { "AAA", "BBB", "CCC" }
                , "eng"
                );
        }
        #endregion

        #region Friends
        if (GUI.Button(new Rect(0, 500, 100, 25), "Get Friends")) {
            // Passes null, 100, 0 and null after the callbacks. GetFriendRequests below sends the
            // same 100 and 0 pair after a filter string.
            FriendServices.GetFriends(
                  (s, response) => {
                      Debug.Log("success: " + response.ToString());
                      ResultString = "success: " + response.ToString();
                  },
                  (s, response) => {
                      Debug.Log("error: " + response.ToString());
                      ResultString = "error: " + response.ToString();
                  }
                , null
                ,
                100
                , 0
                , null
                );
        }

        if (GUI.Button(new Rect(110, 500, 100, 25), "Del. Friend")) {
            FriendServices.DeleteFriend(
                  (s, response) => {
                      Debug.Log("success: " + response.ToString());
                      ResultString = "success: " + response.ToString();
                  },
                  (s, response) => {
                      Debug.Log("error: " + response.ToString());
                      ResultString = "error: " + response.ToString();
                  }
                , "9ee5edcc0df211e2b1fb12313b0048b2"
                );
        }

        if (GUI.Button(new Rect(220, 500, 100, 25), "Get Friend Req.")) {
            FriendServices.GetFriendRequests(
                  (s, response) => {
                      Debug.Log("success: " + response.ToString());
                      ResultString = "success: " + response.ToString();
                  },
                  (s, response) => {
                      Debug.Log("error: " + response.ToString());
                      ResultString = "error: " + response.ToString();
                  }
                , "from_everyone"
                , 100
                , 0
                );
        }

        if (GUI.Button(new Rect(330, 500, 100, 25), "Do Friend Req.")) {
            // Builds a one-element array with an object initializer. Account_id comes from
            // AccountIDString, so Get acc. info must succeed first or a null account ID is sent.
            // List_id is set to null.
            OutgoingFriendRequest[] reqs = new OutgoingFriendRequest[1];
            reqs[0] = new OutgoingFriendRequest() {
                Account_id = AccountIDString,
                List_id = null,
                Message = "Hello, please be my friend",
                Privacy_level = "friends"
            };

            FriendServices.CreateFriendRequest(
                  (s, response) => {
                      Debug.Log("success: " + response.ToString());
                      ResultString = "success: " + response.ToString();
                  },
                  (s, response) => {
                      Debug.Log("error: " + response.ToString());
                      ResultString = "error: " + response.ToString();
                  }
                , reqs
                , null
                , null
                , null
                );
        }

        if (GUI.Button(new Rect(440, 500, 100, 25), "Accept Req.")) {
            // Same shape as the outgoing request but without a message. It also depends on
            // AccountIDString having been set by Get acc. info.
            AcceptedFriendRequest[] reqs = new AcceptedFriendRequest[1];
            reqs[0] = new AcceptedFriendRequest() {
                Account_id = AccountIDString,
                List_id = null,
                Privacy_level = "friends"
            };

            FriendServices.AcceptFriendRequest(
                  (s, response) => {
                      Debug.Log("success: " + response.ToString());
                      ResultString = "success: " + response.ToString();
                  },
                  (s, response) => {
                      Debug.Log("error: " + response.ToString());
                      ResultString = "error: " + response.ToString();
                  }
                , reqs
                , null
                , null
                );
        }

        // CancelFriendRequest takes an array of ID strings; here the array holds one fixed entry.
        if (GUI.Button(new Rect(550, 500, 100, 25), "Cancel Req.")) {
            FriendServices.CancelFriendRequest(
                  (s, response) => {
                      Debug.Log("success: " + response.ToString());
                      ResultString = "success: " + response.ToString();
                  },
                  (s, response) => {
                      Debug.Log("error: " + response.ToString());
                      ResultString = "error: " + response.ToString();
                  }
                , new string[] { "9ee5edcc0df211e2b1fb12313b0048b2" }
                );
        }

        if (GUI.Button(new Rect(660, 500, 100, 25), "Decline Req.")) {
            FriendServices.CancelFriendRequest(
                  (s, response) => {
                      Debug.Log("success: " + response.ToString());
                      ResultString = "success: " + response.ToString();
                  },
                  (s, response) => {
                      Debug.Log("error: " + response.ToString());
                      ResultString = "error: " + response.ToString();
                  }
                , new string[] { "ec5169de378c11e1ad3912313b050c9b" }
                );
        }
        #endregion

        #region Profiles
        // Asks for the profile named Test, which Update profiles writes as its first entry.
        if (GUI.Button(new Rect(0, 550, 100, 25), "Get profile")) {
            ProfileServices.GetProfile(
                  (s, response) => {
                      Debug.Log("success: " + response.ToString());
                      ResultString = "success: " + response.ToString();
                  },
                  (s, response) => {
                      Debug.Log("error: " + response.ToString());
                      ResultString = "error: " + response.ToString();
                  }
                , "Test"
                );
        }

        if (GUI.Button(new Rect(110, 550, 100, 25), "Update profiles")) {
            // The array length of 2 matches the two profiles assigned below. Any slot left
            // unassigned would be sent as null.
            Profile[] p = new Profile[2];

            // Two property sets, one per profile: two pairs here and three below, each with a key
            // equal to its value.
            KeyValue[] kvs = new KeyValue[2];
            kvs[0] = new KeyValue("test", "test");
            kvs[1] = new KeyValue("test2", "test2");

            KeyValue[] kvs2 = new KeyValue[3];
            kvs2[0] = new KeyValue("test3", "test3");
            kvs2[1] = new KeyValue("test4", "test4");
            kvs2[2] = new KeyValue("test5", "test5");

            p[0] = new Profile() {
                Name = "Test",
                Properties = kvs
            };

            p[1] = new Profile() {
                Name = "Test2",
                Properties = kvs2
            };

            // Sends both profiles in one call. The reply lands in ResultString like every other
            // button's.
            ProfileServices.UpdateProfile(
                  (s, response) => {
                      Debug.Log("success: " + response.ToString());
                      ResultString = "success: " + response.ToString();
                  },
                  (s, response) => {
                      Debug.Log("error: " + response.ToString());
                      ResultString = "error: " + response.ToString();
                  },
                p
                );
        }
        #endregion
    }
}
