/*
 * Defines the game's next-button navigation as a graph of named nodes and moves the player through
 * it. The constructor records a start node, then fills the inherited node table twice: once for
 * the post-tutorial flow and once for the intro flow. AddNode keeps the first definition of a
 * name, so a name defined twice keeps the earlier one. Each node either names a successor or
 * carries a callback that decides where to go, often through LoadRaceWallFromNode, which picks a
 * node from the trail and then switches to the race wall scene. Enum values and node names are
 * converted with ToString and Enum.Parse, so a node's string name is always its enum member name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Com.BRATEVEL.UIFlow
{
    public class NextButtonUIFlowManager : UIFlowManager
    {
        public NextButtonUIFlowManager(NextButtonUIFlowEnum startNodeEnum)
        {
            // The protected setter only stores the name: nothing is saved, nothing is added to the
            // trail, and the node table is still empty at this point.
            CurrentNodeEnum = startNodeEnum;
            InitUIFlow();
            InitIntroUIFlow();
        }

        /// <summary>
        /// Parses the stored node name back into the enum; a name that is not a member logs an
        /// error and yields Unknown.
        /// </summary>
        public NextButtonUIFlowEnum CurrentNodeEnum
        {
            get
            {
                NextButtonUIFlowEnum enumNode;
                ConvertStringToEnum(CurrentNodeName, out enumNode);
                return enumNode;
            }
            protected set
            {
                CurrentNodeName = value.ToString();
            }
        }

        /// <summary>
        /// Looks the current name up in the shared table and returns null when it has no
        /// definition, as with Unknown.
        /// </summary>
        private NextButtonUIFlowNode CurrentNode
        {
            get
            {
                if(nodesByName.ContainsKey(CurrentNodeName))
                {
                    return nodesByName[CurrentNodeName] as NextButtonUIFlowNode;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Enum overload of the trail check, matching by member name.
        /// </summary>
        public bool ContainsNodeInUIFlowTrail(NextButtonUIFlowEnum node)
        {
            return ContainsNodeInUIFlowTrail(node.ToString());
        }

        /// <summary>
        /// Post-tutorial flow: the online loops (Challenge and OnlineAI) return to RaceWall through
        /// LoadRaceWallFromNode, while the offline career loop cycles between Career, Race_Career
        /// and the result nodes inside this table.
        /// </summary>
        private void InitUIFlow()
        {
            //
            // Post-Tutorial
            //
            DefineNode(NextButtonUIFlowEnum.Garage, () =>
            {
                // Garage has no successor of its own; leaving it moves the flow to RaceWall and
                // loads the race wall scene directly.
                JumpToNode(NextButtonUIFlowEnum.RaceWall);
                ManagerFactory.Instance.SceneManager.LoadRaceWall();
            });
            // RaceWall has neither successor nor callback, so its next name is Unknown; advancing
            // from it leaves the current node unchanged, because Unknown is never defined and
            // JumpToNode ignores it.
            DefineNode(NextButtonUIFlowEnum.RaceWall);
            DefineNode(NextButtonUIFlowEnum.Challenge, NextButtonUIFlowEnum.Race_Challenge);
            DefineNode(NextButtonUIFlowEnum.Race_Challenge, NextButtonUIFlowEnum.Race_Results_Challenge);
            DefineNode(NextButtonUIFlowEnum.Race_Results_Challenge, NextButtonUIFlowEnum.RaceWall, () =>
            {
                LoadRaceWallFromNode(NextButtonUIFlowEnum.Race_Results_Challenge);
            });

            DefineNode(NextButtonUIFlowEnum.OnlineAI, NextButtonUIFlowEnum.Race_OnlineAI);
            DefineNode(NextButtonUIFlowEnum.Race_OnlineAI, NextButtonUIFlowEnum.Race_OnlineAI_Results);
            DefineNode(NextButtonUIFlowEnum.Race_OnlineAI_Results, NextButtonUIFlowEnum.RaceWall, () =>
            {
                LoadRaceWallFromNode(NextButtonUIFlowEnum.Race_OnlineAI_Results);
            });

            DefineNode(NextButtonUIFlowEnum.RaceWall_Offline, NextButtonUIFlowEnum.Career);
            DefineNode(NextButtonUIFlowEnum.Career, NextButtonUIFlowEnum.Race_Career);
            // The outcome of the last race picks the result node. The callback replaces the
            // successor step, so this node is defined without one.
            DefineNode(NextButtonUIFlowEnum.Race_Career, () =>
            {
                if(ManagerFactory.Instance.RaceStatsManager.IsRaceWon)
                {
                    JumpToNode(NextButtonUIFlowEnum.Race_Won_Career);
                }
                else
                {
                    JumpToNode(NextButtonUIFlowEnum.Race_Lost_Career);
                }
            });
            DefineNode(NextButtonUIFlowEnum.Race_Won_Career, NextButtonUIFlowEnum.Career);
            // A lost career race goes back to Race_Career, while a won one returns to Career.
            DefineNode(NextButtonUIFlowEnum.Race_Lost_Career, NextButtonUIFlowEnum.Race_Career);
        }

        /// <summary>
        /// Intro flow in order: accept a challenge, see its result, send a challenge, then the
        /// starter pack check and the login prompt.
        /// </summary>
        private void InitIntroUIFlow()
        {
            //
            // Tutorial Complete
            //
            DefineNode(NextButtonUIFlowEnum.Tutorial_Complete, NextButtonUIFlowEnum.StarterPack_Intro);
            DefineNode(NextButtonUIFlowEnum.StarterPack_Intro, NextButtonUIFlowEnum.Garage_Intro_FirstTime);
            DefineNode(NextButtonUIFlowEnum.Garage_Intro_FirstTime, NextButtonUIFlowEnum.RaceWall_Intro_Notification);
            DefineNode(NextButtonUIFlowEnum.Garage_Intro, NextButtonUIFlowEnum.RaceWall_Intro);
            DefineNode(NextButtonUIFlowEnum.RaceWall_Intro_Notification, NextButtonUIFlowEnum.RaceWall_Intro);

            //
            // Accept the Challenge
            //
            DefineNode(NextButtonUIFlowEnum.RaceWall_Intro, NextButtonUIFlowEnum.PreviewIncomingChallenge_Intro);
            DefineNode(NextButtonUIFlowEnum.PreviewIncomingChallenge_Intro, NextButtonUIFlowEnum.Race_AcceptChallenge_Intro);
            DefineNode(NextButtonUIFlowEnum.Race_AcceptChallenge_Intro, () =>
            {
                if(ManagerFactory.Instance.RaceStatsManager.IsRaceWon)
                {
                    JumpToNode(NextButtonUIFlowEnum.Race_Won_Challenge_Intro);
                }
                else
                {
                    JumpToNode(NextButtonUIFlowEnum.Race_Lost_Challenge_Intro);
                }
            });

            //
            // Accepted Challenge Results
            //
            DefineNode(NextButtonUIFlowEnum.Race_Won_Challenge_Intro, NextButtonUIFlowEnum.RaceWall_ChallengeWon_Intro_Notification, () =>
            {
                // Runs while Race_Won_Challenge_Intro is current, so when an intro node is on the
                // trail LoadRaceWallFromNode advances to its successor,
                // RaceWall_ChallengeWon_Intro_Notification.
                LoadRaceWallFromNode(NextButtonUIFlowEnum.Race_Won_Challenge_Intro);
            });
            DefineNode(NextButtonUIFlowEnum.Race_Lost_Challenge_Intro, NextButtonUIFlowEnum.RaceWall_Intro, () =>
            {
                // Passes RaceWall_Intro rather than the current node, so LoadRaceWallFromNode
                // takes its last-waypoint branch: a trail ending RaceWall_Intro,
                // PreviewIncomingChallenge_Intro, Race_AcceptChallenge_Intro,
                // Race_Lost_Challenge_Intro drops the last three entries and lands on
                // RaceWall_Intro.
                LoadRaceWallFromNode(NextButtonUIFlowEnum.RaceWall_Intro);
            });
            DefineNode(NextButtonUIFlowEnum.RaceWall_ChallengeWon_Intro_Notification, NextButtonUIFlowEnum.RaceWall_ChallengeWon_Intro);
            DefineNode(NextButtonUIFlowEnum.RaceWall_ChallengeWon_Intro, NextButtonUIFlowEnum.RaceWall_ChallengeWon_Intro_Collect_Notification);
            DefineNode(NextButtonUIFlowEnum.RaceWall_ChallengeWon_Intro_Collect_Notification, NextButtonUIFlowEnum.RaceWall_SendChallenge_Intro_Notification);

            //
            // Send a Challenge
            //
            DefineNode(NextButtonUIFlowEnum.RaceWall_SendChallenge_Intro_Notification, NextButtonUIFlowEnum.RaceWall_SendChallenge_Intro);
            DefineNode(NextButtonUIFlowEnum.RaceWall_SendChallenge_Intro, NextButtonUIFlowEnum.PreviewOutgoingChallenge_Intro);
            DefineNode(NextButtonUIFlowEnum.PreviewOutgoingChallenge_Intro, NextButtonUIFlowEnum.Race_SendChallenge_Intro);
            DefineNode(NextButtonUIFlowEnum.Race_SendChallenge_Intro, NextButtonUIFlowEnum.Race_Complete_SendChallenge_Intro);
            DefineNode(NextButtonUIFlowEnum.Race_Complete_SendChallenge_Intro, NextButtonUIFlowEnum.RaceWall_ChallengeSent_Notification, () =>
            {
                // As in the won-challenge case, this advances to the node's successor,
                // RaceWall_ChallengeSent_Notification, before the scene switch.
                LoadRaceWallFromNode(NextButtonUIFlowEnum.Race_Complete_SendChallenge_Intro);
            });
            DefineNode(NextButtonUIFlowEnum.RaceWall_ChallengeSent_Notification, NextButtonUIFlowEnum.RaceWall_ChallengeSentWon_Collect);

            //
            // Sent Challenge Results
            //
            DefineNode(NextButtonUIFlowEnum.RaceWall_ChallengeSentWon_Collect, NextButtonUIFlowEnum.RaceWall_ChallengeSent);
            DefineNode(NextButtonUIFlowEnum.RaceWall_ChallengeSent, () =>
            {
                // Without a starter pack purchase only the buy-in scene is loaded, and this
                // callback does not move the current node; after a purchase the flow heads for
                // FBConnect on the race wall.
                if(!PlayerManager.ActiveProfile.HasPurchasedStarterPack)
                {
                    ManagerFactory.Instance.SceneManager.LoadStarterPacksBuyIn();
                }
                else
                {
                    // With an intro node on the trail this jumps to FBConnect without running
                    // FBConnect's callback; the login prompt appears only when the flow is later
                    // advanced from FBConnect.
                    LoadRaceWallFromNode(NextButtonUIFlowEnum.FBConnect);
                }
            });

            //
            // Prompt for Login
            //
            DefineNode(NextButtonUIFlowEnum.FBConnect, () =>
            {
                // The login popup is offered only when online; offline, a notification is shown
                // and the current node stays FBConnect.
                BRATEVELNetworkManager networkManager = BRATEVELUnityHelper.Instance.NetworkManager;
                if (!networkManager.IsConnectedToTheInternet())
                {
                    networkManager.PopupOfflineNotification();
                }
                else
                {
                    ManagerFactory.Instance.PopupManager.CreateFacebookLoginPopup(ManagerFactory.Instance.PopupManager.gameObject, (didLogIn) =>
                    {
                        // Runs whether or not the login succeeded. The trail is replaced by
                        // Garage, RaceWall before the race wall loads, so none of the intro nodes
                        // is found and LoadRaceWallFromNode jumps to plain RaceWall; reversing
                        // these two steps would keep the old intro trail.
                        IList<string> newTrail = new List<string>();
                        newTrail.Add(ConvertEnumToString(NextButtonUIFlowEnum.Garage));
                        newTrail.Add(ConvertEnumToString(NextButtonUIFlowEnum.RaceWall));
                        SetUIFlowTrail(newTrail);

                        LoadRaceWallFromNode(NextButtonUIFlowEnum.RaceWall);
                    });
                }
            });
            // Leaving the buy-in goes to FBConnect through the race wall, the same path
            // RaceWall_ChallengeSent takes after a purchase.
            DefineNode(NextButtonUIFlowEnum.StarterPack_BuyIn, NextButtonUIFlowEnum.FBConnect, () =>
            {
                LoadRaceWallFromNode(NextButtonUIFlowEnum.FBConnect);
            });
        }

        /// <summary>
        /// Registers a node under its enum name; a later definition with the same name is ignored,
        /// so the first one wins.
        /// </summary>
        private void AddNode(NextButtonUIFlowEnum nodeEnum, NextButtonUIFlowNode node)
        {
            string node2String = nodeEnum.ToString();
            if(nodesByName.ContainsKey(node2String))
            {
                return;
            }
            nodesByName.Add(node2String,node);
        }

        /// <summary>
        /// The DefineNode overloads differ only in what is given: a missing successor becomes
        /// Unknown and a missing callback becomes null.
        /// </summary>
        private void DefineNode(NextButtonUIFlowEnum node, NextButtonUIFlowEnum nextNode, UIFlowNodeDelegate transitionCallback)
        {
            AddNode(node, new NextButtonUIFlowNode(node, nextNode, transitionCallback));
        }

        private void DefineNode(NextButtonUIFlowEnum node, NextButtonUIFlowEnum nextNode)
        {
            AddNode(node, new NextButtonUIFlowNode(node, nextNode));
        }

        private void DefineNode(NextButtonUIFlowEnum node, UIFlowNodeDelegate transitionCallback)
        {
            AddNode(node, new NextButtonUIFlowNode(node, transitionCallback));
        }

        private void DefineNode(NextButtonUIFlowEnum node)
        {
            AddNode(node, new NextButtonUIFlowNode(node));
        }

        /// <summary>
        /// Makes the given node current, then advances from it through its callback or its
        /// successor.
        /// </summary>
        public void TransitionToNextNode(NextButtonUIFlowEnum currentNodeEnum)
        {
            JumpToNode(currentNodeEnum);
            TransitionToNextNode();
        }

        /// <summary>
        /// Runs the caller's callback instead of the node's own, then moves to the successor of
        /// whichever node is current afterwards. A callback that jumps elsewhere therefore
        /// continues from that node's successor, and a successor of Unknown leaves the current node
        /// in place.
        /// </summary>
        public void TransitionToNextNode(NextButtonUIFlowEnum currentNodeEnum, UIFlowNodeDelegate callback)
        {
            JumpToNode(currentNodeEnum);
            callback.Invoke();
            JumpToNode(CurrentNode.NextNodeName);
        }

        /// <summary>
        /// Enum overload; targets with no definition are ignored by the base JumpToNode.
        /// </summary>
        public void JumpToNode(NextButtonUIFlowEnum targetNodeEnum)
        {
            JumpToNode(targetNodeEnum.ToString());
        }

        /// <summary>
        /// Picks the node to show on the race wall, then always switches to the race wall scene. If
        /// none of Garage_Intro_FirstTime, Garage_Intro or RaceWall_Intro is on the trail, it
        /// simply goes to RaceWall; otherwise the node argument selects the target.
        /// </summary>
        public void LoadRaceWallFromNode(NextButtonUIFlowEnum node)
        {
            if(ContainsNodeInUIFlowTrail(NextButtonUIFlowEnum.Garage_Intro_FirstTime) ||
                ContainsNodeInUIFlowTrail(NextButtonUIFlowEnum.Garage_Intro) ||
                ContainsNodeInUIFlowTrail(NextButtonUIFlowEnum.RaceWall_Intro))
            {
                if(node == NextButtonUIFlowEnum.Race_Won_Challenge_Intro ||
                    node == NextButtonUIFlowEnum.Race_Lost_Challenge_Intro ||
                    node == NextButtonUIFlowEnum.Race_Complete_SendChallenge_Intro)
                {
                    // Relies on node being the current node, as it is in the result callbacks, so
                    // the jump goes to that node's own successor.
                    JumpToNode(CurrentNode.NextNodeName);
                }
                else if(node == NextButtonUIFlowEnum.PreviewOutgoingChallenge_Intro)
                {
                    // Steps back from the outgoing preview to the send-challenge race wall node.
                    JumpToNode(NextButtonUIFlowEnum.RaceWall_SendChallenge_Intro);
                }
                else if(node == NextButtonUIFlowEnum.FBConnect)
                {
                    JumpToNode(node);
                }
                else if(node == NextButtonUIFlowEnum.Garage_Intro_FirstTime)
                {
                    JumpToNode(NextButtonUIFlowEnum.RaceWall_Intro_Notification);
                }
                else if(node == NextButtonUIFlowEnum.StarterPack_BuyIn)
                {
                    JumpToNode(NextButtonUIFlowEnum.FBConnect);
                }
                else
                {
                    // Any other node, RaceWall_Intro among them, rewinds to the last RaceWall_
                    // entry on the trail.
                    LoadRaceWallAtLastWaypoint();
                }
            }
            else
            {
                JumpToNode(NextButtonUIFlowEnum.RaceWall);
            }

            SceneManager sceneManager = ManagerFactory.Instance.SceneManager;
            // The scene dictionary holds the race wall scene under its name prefixed with Root.
            string fullRaceWallSceneName = "Root" + sceneManager.RACE_WALL_SCENE;
            GameObject nextScene = sceneManager.GetSceneFromSceneDictionary(fullRaceWallSceneName);
            sceneManager.SwitchToScene(nextScene);
        }

        /// <summary>
        /// Walks a copy of the trail from the end, dropping entries until one starts with
        /// RaceWall_. Plain RaceWall does not match the prefix. If nothing matches, no jump happens
        /// and the live trail is left as it was.
        /// </summary>
        private void LoadRaceWallAtLastWaypoint()
        {
            IList<string> tempTrail = CopyUIFlowTrail();
            for(int i = tempTrail.Count-1; i >= 0; i--)
            {
                string node = tempTrail[i];
                string raceWallSubstring = "RaceWall_";
                if(node.Length >= raceWallSubstring.Length && node.Substring(0, raceWallSubstring.Length).Equals(raceWallSubstring))
                {
                    // Jumps first, then installs the truncated copy, which already ends at this
                    // node, so it replaces whatever the jump did to the live trail.
                    JumpToNode(node);
                    SetUIFlowTrail(tempTrail);
                    break;
                }
                else
                {
                    tempTrail.RemoveAt(i);
                }
            }
        }

        // SAVE #
        public NextButtonUIFlowEnum SavedNodeEnum
        {
            // Parses the name saved by JumpToNode; with nothing saved the name is empty,
            // Enum.Parse rejects it, an error is logged and Unknown is returned.
            get
            {
                NextButtonUIFlowEnum enumNode;
                ConvertStringToEnum(SavedNodeName, out enumNode);
                return enumNode;
            }
        }

        //
        // Fake Tutorial Challenge
        //

        public bool OpponentRespondedToSentChallenge
        {
            get
            {
                // True only when the simulated reply has arrived and stored 1; an absent key
                // counts as false.
                return (PlayerPrefs.HasKey(SAVE_KEY_OPPONENT_RESPONDED_TO_TUTORIAL_CHALLENGE) &&
                    (PlayerPrefs.GetInt(SAVE_KEY_OPPONENT_RESPONDED_TO_TUTORIAL_CHALLENGE) == 1));
            }
        }

        public bool OpponentResponseInProgressToSentChallenge
        {
            get
            {
                // True from the moment the reply is scheduled; nothing here clears it when the
                // reply arrives.
                return (PlayerPrefs.HasKey(SAVE_KEY_TUTORIAL_CHALLENGE_SENT) &&
                    (PlayerPrefs.GetInt(SAVE_KEY_TUTORIAL_CHALLENGE_SENT) == 1));
            }
        }

        /// <summary>
        /// Marks the reply as pending and starts the wait on the helper's MonoBehaviour, because
        /// this class is not a MonoBehaviour and cannot run coroutines itself.
        /// </summary>
        private void ScheduleSendChallengeOpponentResponse()
        {
            PlayerPrefs.SetInt(SAVE_KEY_TUTORIAL_CHALLENGE_SENT, 1);
            BRATEVELUnityHelper.Instance.StartCoroutine(SendChallengeOpponentResponse());
        }

        private IEnumerator SendChallengeOpponentResponse()
        {
            // ok, no need to simulate too much communication, just do locally
            yield return new WaitForSeconds(OPPONENT_RESPONSE_DELAY_TO_TUTORIAL_CHALLENGE);
            
            // Set only after the wait, which uses scaled game time and so stalls while
            // Time.timeScale is 0; if the app stops first, the pending flag stays set with no
            // reply flag.
            PlayerPrefs.SetInt(SAVE_KEY_OPPONENT_RESPONDED_TO_TUTORIAL_CHALLENGE, 1);
        }

        //
        // Conversions
        //
        private bool ConvertStringToEnum(string enumString, out NextButtonUIFlowEnum convertedEnum)
        {
            // Failure is reported both through the return value and as Unknown in the out value;
            // the callers here use only the out value.
            try
            {
                convertedEnum = (NextButtonUIFlowEnum)System.Enum.Parse(typeof(NextButtonUIFlowEnum), enumString);
            }
            catch (System.ArgumentException ae)
            {
                Debug.LogError(ae.ToString() + ": Could not parse \"" + enumString + "\" to the corresponding enum");
                convertedEnum = NextButtonUIFlowEnum.Unknown;
                return false;
            }

            return true;
        }

        private string ConvertEnumToString(NextButtonUIFlowEnum enumToConvert)
        {
            return enumToConvert.ToString();
        }

        //
        // Fields and Constants
        //

        private float OPPONENT_RESPONSE_DELAY_TO_TUTORIAL_CHALLENGE = 20f;

        private string SAVE_KEY_OPPONENT_RESPONDED_TO_TUTORIAL_CHALLENGE = "OpponentRespondedToTutorialChallenge";
        private string SAVE_KEY_TUTORIAL_CHALLENGE_SENT = "OpponentResponseInProgressToSentChallenge";
    }
}
