/*
 * Polls a server for a JSON message and answers questions about it through static getters. The
 * constructor registers the single instance and starts a persistent FSM that alternates between
 * RequestState, which sends the request and waits for the matching response or a timeout, and
 * IdleState, which waits 300 seconds before the next request. Results reach the manager through
 * SetJsonTree and SetOnlineFlag. Every getter searches the stored tree breadth first for one key
 * using the shared static bfsQueue and bfsNameToMatch, so one search must finish before the next
 * begins, and onlyInstance must be set while a tree is stored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvbeNia.FsmManagement;

namespace EvbeNia
{
    public class LgOnlineManager : LgManager
    {
        /// <summary>
        /// Set by the constructor and cleared by DoDestroy; the static getters call BFS through it.
        /// </summary>
        public static LgOnlineManager onlyInstance;
        /// <summary>
        /// Set to true in the constructor before any response arrives, so IsOnline reports true
        /// until a request fails, times out or is left unanswered.
        /// </summary>
        private static bool isOnline;

        public enum ServerMessageTypes
        {
            NOTICE,
            SOLICIT,
            HALT,
            UNKNOWN
        }

        private static LgCheckForServerMessageFsm onlinePersistentFsm;
        /// <summary>
        /// Root of the last successful response; null before the first reply and after an error or
        /// timeout.
        /// </summary>
        private static LGJSON.JSONObject jsonTree;
        private static Queue<LGJSON.JSONObject> bfsQueue;
        /// <summary>
        /// Key the current search looks for; each getter sets it just before calling BFS.
        /// </summary>
        private static string bfsNameToMatch;
        public static System.Action<bool> OnlineRequestResponseEvent;

        public LgOnlineManager()
            : base("LgOnlineManager")
        {
            DebugAssert(onlyInstance == null, "Multiple LgOnlineManager instances not supported!");
            onlyInstance = this;


            //If they didn't specify a server message URL, make this mode return false
            //as opposed to continually have errors in the network attempt.
            if (LgCore.EngineParams.ServerMessageURL == null || LgCore.EngineParams.ServerMessageURL.Length == 0)
            {
                DebugLogWarning("Message URL not specified, game will always be offline.");
                // The constructor passes this value to SetRequest below, so the FSM still runs its
                // request cycle.
                LgCore.EngineParams.ServerMessageURL = "http://www.gamestudio.example/bogus.html";
            }
            jsonTree = null;

            onlinePersistentFsm = new LgCheckForServerMessageFsm("OnlinePersistenFsm", this);
            isOnline = true;
            onlinePersistentFsm.SetRequest(LgCore.EngineParams.ServerMessageURL);
            onlinePersistentFsm.Start();
            bfsNameToMatch = string.Empty;
            bfsQueue = new Queue<LGJSON.JSONObject>();
        }

        #region getters/setters

        public static bool IsOnline()
        {
            return isOnline;
        }

        public static bool IsWaitingResponse()
        {
            return onlinePersistentFsm.IsWaitingResponse();
        }

        public static string CurrentStateName()
        {
            return onlinePersistentFsm.GetCurrentStateName();
        }

        /// <summary>
        /// Unlike the text getters this also requires isOnline, and only the exact string "true"
        /// counts; "True" or a missing key gives false.
        /// </summary>
        public static bool CheckDisplayFlag()
        {
            bool isDisplayed = false;
            if (jsonTree != null && isOnline)
            {
                bfsNameToMatch = "DisplayFlag";
                LGJSON.JSONObject jsonNode = onlyInstance.BFS(jsonTree);
                if (jsonNode != null)
                {
                    if (jsonNode.str == "true")
                    {
                        isDisplayed = true;
                    }
                }
            }
            return isDisplayed;
        }

        public static string GetButtonOneText()
        {
            string retVal = null;
            if (jsonTree != null)
            {
                bfsNameToMatch = "TextForButtonOne";
                LGJSON.JSONObject jsonNode = onlyInstance.BFS(jsonTree);
                if (jsonNode != null)
                {
                    retVal = jsonNode.str;
                }
            }
            return retVal;
        }
        public static string GetButtonTwoText()
        {
            string retVal = null;
            if (jsonTree != null)
            {
                bfsNameToMatch = "TextForButtonTwo";
                LGJSON.JSONObject jsonNode = onlyInstance.BFS(jsonTree);
                if (jsonNode != null)
                {
                    retVal = jsonNode.str;
                }
            }
            return retVal;
        }
        public static string GetMessageBody()
        {
            string retVal = null;
            if (jsonTree != null)
            {
                bfsNameToMatch = "MessageBody";
                LGJSON.JSONObject jsonNode = onlyInstance.BFS(jsonTree);
                if (jsonNode != null)
                {
                    retVal = jsonNode.str;
                }
            }
            return retVal;
        }
        public static string GetMessageTitle()
        {
            string retVal = null;
            if (jsonTree != null)
            {
                bfsNameToMatch = "MessageTitle";
                LGJSON.JSONObject jsonNode = onlyInstance.BFS(jsonTree);
                if (jsonNode != null)
                {
                    retVal = jsonNode.str;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Matching is exact and case sensitive, so "notice" or any other text, like a missing key,
        /// gives UNKNOWN.
        /// </summary>
        public static ServerMessageTypes GetMessageType()
        {
            ServerMessageTypes typeVal = ServerMessageTypes.UNKNOWN;
            if (jsonTree != null)
            {
                bfsNameToMatch = "MessageType";
                LGJSON.JSONObject jsonNode = onlyInstance.BFS(jsonTree);
                if (jsonNode != null)
                {
                    switch (jsonNode.str)
                    {
                        case "Solicit":
                            typeVal = ServerMessageTypes.SOLICIT;
                            break;
                        case "Notice":
                            typeVal = ServerMessageTypes.NOTICE;
                            break;
                        case "Halt":
                            typeVal = ServerMessageTypes.HALT;
                            break;
                    }
                }
            }
            return typeVal;
        }

        public static string GetURLString()
        {
            string retVal = null;
            if (jsonTree != null)
            {
                bfsNameToMatch = "UrlString";
                LGJSON.JSONObject jsonNode = onlyInstance.BFS(jsonTree);
                if (jsonNode != null)
                {
                    retVal = jsonNode.str;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Falls back to defaultValue when no tree is stored, the key is missing or its value is an
        /// empty string.
        /// </summary>
        public static string GetCustomParam(string name, string defaultValue)
        {
          string result = null;
          result = GetCustomParam(name);
          if (string.IsNullOrEmpty(result))
          {
            result = defaultValue;
          }

          return result;
        }
        public static string GetCustomParam(string name)
        {
            string retVal = null;
            if (jsonTree != null)
            {
                bfsNameToMatch = name;
                LGJSON.JSONObject jsonNode = onlyInstance.BFS(jsonTree);
                if (jsonNode != null)
                {
                    retVal = jsonNode.str;
                }
            }
            return retVal;
        }
        #endregion // getters/setters

        #region helpers
        /// <summary>
        /// Checks the root's own keys first; that loop does not stop at a match, so if the same key
        /// appears twice at the root the later one is returned. Otherwise all root children are
        /// queued and BFS_NextNode continues level by level. The queue is cleared at the start
        /// because an earlier search that found its key early leaves unvisited nodes behind.
        /// </summary>
        private LGJSON.JSONObject BFS(LGJSON.JSONObject currentNode)
        {
            LGJSON.JSONObject retVal = null;
            bfsQueue.Clear();
            for (int i = 0; i < currentNode.keys.Count; i++)
            {
                if (currentNode.keys[i].ToString() == bfsNameToMatch)
                {
                    // keys and list run in parallel: the value for keys[i] sits at list[i].
                    retVal = (LGJSON.JSONObject) currentNode.list[i];
                }
            }
     
            if (retVal == null)
            {
                foreach (LGJSON.JSONObject node in currentNode.list)
                {
                    bfsQueue.Enqueue(node);
                }
                retVal = BFS_NextNode();
            }
            return retVal;
        }
     
        /// <summary>
        /// Takes one queued node and returns the first child whose key matches, or else queues that
        /// node's children and recurses. Nodes are visited in the order they were queued, so a
        /// shallower match wins over a deeper one: for {a:{MessageBody:x}, b:{c:{MessageBody:y}}}
        /// the search returns x. Each visited node adds one level of recursion, and an empty queue
        /// ends the search with null.
        /// </summary>
        private LGJSON.JSONObject BFS_NextNode()
        {
            LGJSON.JSONObject retVal = null;
            if (bfsQueue.Count > 0)
            {
                LGJSON.JSONObject currentNode = bfsQueue.Dequeue();
                for (int i = 0; i < currentNode.keys.Count; i++)
                {
                    if (currentNode.keys[i].ToString() == bfsNameToMatch)
                    {
						retVal = (LGJSON.JSONObject)currentNode.list[i];
                        break;
                    }
                }
                if (retVal == null)
                {
                    foreach (LGJSON.JSONObject node in currentNode.list)
                    {
                        bfsQueue.Enqueue(node);
                    }
                    retVal = BFS_NextNode();
                }
            }
            return retVal;
        }
        #endregion //helpers

        /// <summary>
        /// Clears the instance so that a new manager can be constructed without tripping the
        /// constructor's assert; the static tree and FSM are left as they are.
        /// </summary>
        override public void DoDestroy()
        {
            onlyInstance = null;
            base.DoDestroy();
        }

        override public void DoUpdate()
        {
            base.DoUpdate();
        }

        /// <summary>
        /// Marks the manager online and sends a fresh request at once instead of waiting out the
        /// idle period.
        /// </summary>
        override public void DoOnApplicationResume()
        {
            isOnline = true;
            onlinePersistentFsm.Restart();
        }

        /// <summary>
        /// A null string clears the tree so that the getters return their defaults; any other
        /// string is parsed into a new JSONObject.
        /// </summary>
        public void SetJsonTree(string jsonString)
        {
            if (jsonString == null)
            {
                jsonTree = null;
            }
            else
            {
                jsonTree = new LGJSON.JSONObject(jsonString);
            }

        }
        public void SetOnlineFlag(bool onlineVal)
        {
            isOnline = onlineVal;
        }
    }


    #region LgCheckForServerMessageFsm
    internal class LgCheckForServerMessageFsm : LgPersistentFsm
    {   
        protected LgOnlineManager parentManager;
        protected Networking.LgWebRequest webRequest;

        protected bool OAuthFlag;
        /// <summary>
        /// RequestState sends an OAuth request only when both keys are non-empty; SetRequest clears
        /// them so that the plain path is used.
        /// </summary>
        protected string publicKey;
        protected string privateKey;

        private RequestState requestState;
        private IdleState idleState;

        public LgCheckForServerMessageFsm(string name, LgOnlineManager parent)
            : base(name)
        {
            parentManager = parent;
            OAuthFlag = false;
            publicKey = privateKey = string.Empty;
            requestState = new RequestState(this);
            idleState = new IdleState(this);
        }

        /// <summary>
        /// Entering RequestState here sends the first request as soon as the FSM starts.
        /// </summary>
        override public void Start()
        {
          base.Start();
          LgBaseClass.DebugLog("Starting LgCheckForServerMessageFsm", "LgOnlineManager");
          SwapState(requestState);
        }

        /// <summary>
        /// True while RequestState is current, from sending a request until its response, error or
        /// timeout.
        /// </summary>
        public bool IsWaitingResponse()
        {
            return CurrentState == requestState;
        }

        public void Restart()
        {
            SwapState(requestState);
        }

        public void SetRequest(string url)
        {
            SetRequest(url, "GET", new Dictionary<string, object>());
        }

        public void SetRequest(string url, string requestMethod)
        {
            SetRequest(url, requestMethod, new Dictionary<string, object>());
        }

        /// <summary>
        /// Replaces the request to send; it goes out the next time RequestState is entered, not at
        /// once.
        /// </summary>
        public void SetRequest(string url, string requestMethod, Dictionary<string, object> envelope)
        {
            webRequest = new Networking.LgWebRequest(url, requestMethod, envelope);
            privateKey = publicKey = string.Empty;
        }

        public void SetOAuthRequest(string url, string publicKey, string privateKey)
        {
            SetOAuthRequest(url, publicKey, privateKey, "GET", new Dictionary<string, object>());
        }

        public void SetOAuthRequest(string url, string publicKey, string privateKey, string requestMethod)
        {
            SetOAuthRequest(url, publicKey, privateKey, requestMethod, new Dictionary<string, object>());
        }

        public void SetOAuthRequest(string url, string publicKey, string privateKey, string requestMethod, Dictionary<string, object> envelope)
        {
            webRequest = new Networking.LgWebRequest(url, requestMethod, envelope);
            this.privateKey = privateKey;
            this.publicKey = publicKey;
        }

        private class RequestState : LgFsmState
        {
            private LgCheckForServerMessageFsm parentFsm;
            private int requestId;
            private float deltaTime;
            private bool responseStillWaiting;

            public RequestState(LgFsm parent) : base(parent)
            {
                parentFsm = (LgCheckForServerMessageFsm)parent;
            }

            /// <summary>
            /// Sends the request and subscribes to finishedResponse; ExitState removes the handler
            /// again, so each entry adds one subscription and resets the timer.
            /// </summary>
            override public void EnterState()
            {
                LgBaseClass.DebugLog("Making request to: " + parentFsm.webRequest.url);
                if (parentFsm.publicKey == string.Empty || parentFsm.privateKey == string.Empty)
                {
                    requestId = EvbeNia.Networking.LgWebManager.SendRequest(parentFsm.webRequest);
                }
                else
                {
                    requestId = EvbeNia.Networking.LgWebManager.SendOAuthRequest(parentFsm.webRequest, parentFsm.privateKey, parentFsm.publicKey);
                }

                Networking.LgWebManager.finishedResponse += FinishedResponse;

                responseStillWaiting = true;
                deltaTime = 0.0f;
            }

            /// <summary>
            /// Leaving while responseStillWaiting is still true means no response arrived, as after
            /// a timeout, so the manager is marked offline and its tree is cleared.
            /// </summary>
            override public void ExitState()
            {
                if (responseStillWaiting)
                {
                    parentFsm.parentManager.SetOnlineFlag(false);
                    parentFsm.parentManager.SetJsonTree(null);
                }
                Networking.LgWebManager.finishedResponse -= FinishedResponse;
            }

            override public void DoUpdate()
            {
                // Time is compared before it is added, so the swap happens on the first frame
                // after the accumulated time has passed NET_HTTP_TIMEOUT.
                if (deltaTime > LgCore.EngineParams.NET_HTTP_TIMEOUT)
                {
                    LgBaseClass.DebugLogWarning("Timed out in RequestState in LgCheckForServerMessageFsm!", "LgOnlineManager");
                    parentFsm.SwapState(parentFsm.idleState);
                }
                deltaTime += Time.deltaTime;
            }

            /// <summary>
            /// Every response from LgWebManager arrives here; only the one whose ID matches this
            /// entry's request is handled.
            /// </summary>
            public void FinishedResponse(Networking.LgWebResponse response)
            {
                if (response.ID == requestId)
                {
                    // Only statuses starting with 4 count as errors here; any other status,
                    // including 5xx, goes to the success branch and its text is parsed.
                    if (response.http_status.StartsWith("4"))
                    {
                        LgBaseClass.DebugLogWarning("Got an error response for the RequestState in LgCheckForServerMessageFsm: " + response.http_status +
                            " - " + response.http_message + " when attempting to talk to url: " + parentFsm.webRequest.url);
                        parentFsm.parentManager.SetJsonTree(null);
                        parentFsm.parentManager.SetOnlineFlag(false);
                        if (LgOnlineManager.OnlineRequestResponseEvent != null)
                        {
                            LgOnlineManager.OnlineRequestResponseEvent(false);
                        }
                    }
                    else
                    {
                        LgBaseClass.DebugLog("Got back response from server: " + response.Text, "LgOnlineManager");
                        // JSON may escape a slash as \/; replacing these before parsing leaves
                        // plain slashes in values such as UrlString.
                        string jsonString = response.Text.Replace("\\/","/");
                        parentFsm.parentManager.SetJsonTree(jsonString);
                        parentFsm.parentManager.SetOnlineFlag(true);
                        if (LgOnlineManager.OnlineRequestResponseEvent != null)
                        {
                            LgOnlineManager.OnlineRequestResponseEvent(true);
                        }
                    }
                    // Cleared before leaving the state, so that ExitState sees the request as
                    // answered and keeps the tree just stored.
                    responseStillWaiting = false;
                    parentFsm.SwapState(parentFsm.idleState);
                }
            }
        }

        private class IdleState : LgFsmState
        {
            private LgCheckForServerMessageFsm parentFsm;
            private float deltaTime;

            public IdleState(LgFsm parent) : base(parent)
            {
                parentFsm = (LgCheckForServerMessageFsm)parent;
            }

            override public void EnterState()
            {
                deltaTime = 0.0f;
            }

            override public void DoUpdate()
            {
                // 300 seconds of frame time pass between a finished request and the next one.
                if (deltaTime > 300.0f)
                {
                    parentFsm.SwapState(parentFsm.requestState);
                }
                deltaTime += Time.deltaTime;
            }
        }
    }//class
    #endregion // LgCheckForServerMessageFsm
}//namespace
