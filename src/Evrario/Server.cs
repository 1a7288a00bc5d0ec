using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core.Utils;
using Evrario.CustomObjectSerializer;
using Evrario.Utils;
using EvrarioObjects;

namespace Evrario
{
    /// <summary>
    /// The SDK's link to the game server: the player's identity, and one queue through which every
    /// request is sent in turn, one per frame, its callbacks running on the frame loop. GET answers
    /// are cached (on disk too when the request asks) and can answer later requests.
    /// </summary>
    public class Server : MonoSingleton<Server>
    {
        public enum ServerEnviromentID
        {
            NONE = 0,
            LIVE,
            STAGING,
            DEVELOPMENT
        }

        private const string HOST = "http://localhost/api/";
        private const string LAST_VERSION_KEY = "evrario_last_edition_version";
        private const int CODE_NO_NETWORK = 0;
        private const int CODE_NOT_CACHED = 404;

        private class QueuedRequest
        {
            public Request request;
            public string groupId;
            public Action<Hashtable> errorCallback;
            public Action<ResponseObjectHandler> successCallback;
            public Action<ResponseObjectHandler> cacheCallback;
            public long cacheTimeOut;
            public Action<Request> sentCallback;
        }

        private static Server s_running;

        protected ServerEnviromentID m_currentEnviroment;
        protected string m_url;

        private AuthDetails m_authDetails;
        private readonly List<QueuedRequest> m_queue = new List<QueuedRequest>();
        private readonly ResponseCache m_cache = new ResponseCache();
        private bool m_queueStarted;
        private bool m_processing;
        private bool m_updateAvailable;

        public AuthDetails AuthDetails
        {
            get { return m_authDetails; }
        }

        /// <summary>
        /// True in the first run of a version that differs from the one that ran before.
        /// </summary>
        public bool IsNewVersion { get; private set; }

        /// <summary>
        /// True while the last request failed for want of a network.
        /// </summary>
        public bool NetworkLoss { get; private set; }

        /// <summary>
        /// False before the server starts and once it is destroyed, so teardown code can skip it
        /// without creating a new one.
        /// </summary>
        public static bool IsRunning
        {
            get { return s_running != null; }
        }

        protected override void Init()
        {
            base.Init();
            s_running = this;
            m_authDetails = new AuthDetails();
            m_authDetails.authGameEditionVersion = Core.Utils.Application.GetApplicationVersion();

            if (IsProjectVersion())
            {
                IsNewVersion = PlayerPrefs.GetString(LAST_VERSION_KEY, string.Empty) != m_authDetails.authGameEditionVersion;
                PlayerPrefs.SetString(LAST_VERSION_KEY, m_authDetails.authGameEditionVersion);
            }

            m_cache.LoadFromDisk();
        }

        /// <summary>
        /// Whether this build carries the game project's own version, so version changes are
        /// tracked (IsNewVersion); the SDK's own tools do not.
        /// </summary>
        protected virtual bool IsProjectVersion()
        {
            return false;
        }

        protected void SetURLForEnviroment()
        {
            m_url = HOST + m_currentEnviroment.ToString().ToLowerInvariant() + "/";
        }

        /// <summary>
        /// Restores the saved player; false when this install has none yet.
        /// </summary>
        protected bool LoadFromPlayerPreferences()
        {
            if (!m_authDetails.LoadFromPlayerPreferences())
            {
                return false;
            }

            Player player = new Player();
            player.objectID = m_authDetails.authPlayerId;
            player.objectType = "player";
            MonoSingleton<PlayerHandler>.Instance.SetPlayer(player);
            return true;
        }

        /// <summary>
        /// Asks the server for a new player for this install; it is saved and announced when the
        /// answer comes. Requests queued meanwhile are sent after it, so they carry its id.
        /// </summary>
        protected virtual void NewAuthPlayer()
        {
            m_authDetails.authInstallId = Guid.NewGuid().ToString("N");
            m_authDetails.authGameEditionId = m_authDetails.authGameId + "_" + UnityEngine.Application.platform.ToString().ToLowerInvariant();

            Request request = new Request()
            {
                method = "POST",
                endpoint = "players"
            };
            request.requestData.args["install_id"] = m_authDetails.authInstallId;
            request.requestData.args["game_id"] = m_authDetails.authGameId;
            request.requestData.args["game_edition_id"] = m_authDetails.authGameEditionId;
            QueueRequest(request, null, NewAuthPlayerFailed, NewAuthPlayerCreated, null, 0, null);
        }

        private void NewAuthPlayerCreated(ResponseObjectHandler handler)
        {
            m_authDetails.SaveAuth(handler);
            Player player = handler.GetHitFromIndex<Player>(0);
            MonoSingleton<PlayerHandler>.Instance.SetPlayer(player);
            EvrarioEvents.SendNewPlayerEvent(player);
        }

        /// <summary>
        /// Nothing is saved, so the next run asks again.
        /// </summary>
        private void NewAuthPlayerFailed(Hashtable error)
        {
            Debug.LogWarning("Server: no player created (code " + error["code"] + ")");
        }

        /// <summary>
        /// Maps the SDK's own server types; games add theirs after calling this.
        /// </summary>
        public virtual void RegisterServerObjects()
        {
            ServerObjectFactory.RegisterType<Player>("player");
            ServerObjectFactory.RegisterType<GameSettings>("game");
            ServerObjectFactory.RegisterType<PlayerSaveData>("save_data");
        }

        /// <summary>
        /// Requests wait in the queue until this is called.
        /// </summary>
        protected void StartQueue()
        {
            m_queueStarted = true;
            TryProcessQueue();
        }

        public AuthDetails GetAuthPlayer()
        {
            return m_authDetails;
        }

        /// <summary>
        /// The answer that an earlier run cached for this GET, or null; the server is not asked.
        /// </summary>
        public ResponseObjectHandler GetCachedResponse(Request request)
        {
            long age;
            Hashtable cached = m_cache.Get(ResponseCache.GetKey(request), out age);
            return cached != null ? new ResponseObjectHandler(cached) : null;
        }

        /// <summary>
        /// Queues a request. A cached answer goes to cacheCallback before the server is asked; a
        /// cached answer younger than cacheTimeOut seconds answers the request without asking. An
        /// onlyUseCache request never asks the server and fails when nothing is cached. Every
        /// callback may be null; sentCallback runs when the request leaves the queue.
        /// </summary>
        public void QueueRequest(Request request, string requestGroupId, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback, long cacheTimeOut, Action<Request> sentCallback)
        {
            m_queue.Add(new QueuedRequest()
            {
                request = request,
                groupId = requestGroupId,
                errorCallback = errorCallback,
                successCallback = successCallback,
                cacheCallback = cacheCallback,
                cacheTimeOut = cacheTimeOut,
                sentCallback = sentCallback
            });
            TryProcessQueue();
        }

        /// <summary>
        /// Drops the queued requests of a group; their callbacks never run.
        /// </summary>
        public void UnqueueRequest(string requestGroupId)
        {
            if (!string.IsNullOrEmpty(requestGroupId))
            {
                m_queue.RemoveAll(queued => queued.groupId == requestGroupId);
            }
        }

        /// <summary>
        /// Called once when the server says this version is too old; the queue then holds every
        /// further request.
        /// </summary>
        protected virtual void ProcessUpdateAvailable()
        {
            m_updateAvailable = true;
            Debug.LogWarning("Server: version " + m_authDetails.authGameEditionVersion + " must be updated; requests are held");
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Coroutines stop with the object.
            m_processing = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (s_running == this)
            {
                s_running = null;
            }
        }

        private void TryProcessQueue()
        {
            if (m_queueStarted && !m_processing && !m_updateAvailable && m_queue.Count > 0)
            {
                m_processing = true;
                StartCoroutine(ProcessQueue());
            }
        }

        private IEnumerator ProcessQueue()
        {
            while (m_queue.Count > 0 && !m_updateAvailable)
            {
                // The answer arrives on a later frame, never inside QueueRequest.
                yield return null;
                if (m_queue.Count == 0 || m_updateAvailable)
                {
                    break;
                }

                QueuedRequest queued = m_queue[0];
                m_queue.RemoveAt(0);
                try
                {
                    Send(queued);
                }
                catch (Exception e)
                {
                    // As the engine would: the failure is logged and the queue goes on.
                    Debug.LogException(e);
                }
            }
            m_processing = false;
        }

        private void Send(QueuedRequest queued)
        {
            Request request = queued.request;
            if (queued.sentCallback != null)
            {
                queued.sentCallback(request);
            }

            bool isGet = request.method == "GET";
            string key = ResponseCache.GetKey(request);
            long age = long.MaxValue;
            Hashtable cached = null;
            if (request.hitCacheSearch != null)
            {
                cached = m_cache.Search(request.hitCacheSearch);
            }
            else if (isGet)
            {
                cached = m_cache.Get(key, out age);
            }

            if (cached != null && age < queued.cacheTimeOut * 1000)
            {
                Succeed(queued, cached);
                return;
            }
            if (cached != null && queued.cacheCallback != null)
            {
                queued.cacheCallback(new ResponseObjectHandler(cached));
            }
            if (request.onlyUseCache)
            {
                if (cached != null)
                {
                    Succeed(queued, cached);
                }
                else
                {
                    Fail(queued, CODE_NOT_CACHED, "Not cached");
                }
                return;
            }

            if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
            {
                NetworkLoss = true;
                Fail(queued, CODE_NO_NETWORK, "No network");
                return;
            }

            Hashtable body = new Hashtable();
            body["auth"] = m_authDetails.ToArgs();
            body["args"] = request.requestData.args;
            string responseText;
            int status = ServerStandIn.Send(request.method, m_url + request.GetPath(), HashtableJson.ToJson(body), out responseText);
            NetworkLoss = false;

            Hashtable response = HashtableJson.ParseObject(responseText) ?? new Hashtable();
            if (response["update_available"] is true && !m_updateAvailable)
            {
                ProcessUpdateAvailable();
            }

            if (status < 200 || status >= 300)
            {
                Fail(queued, status, response["message"] as string);
                return;
            }

            if (isGet)
            {
                m_cache.Put(key, response, request.cacheToDisk);
            }
            else
            {
                m_cache.RemovePath(request.GetPath());
            }
            Succeed(queued, response);
        }

        private static void Succeed(QueuedRequest queued, Hashtable response)
        {
            if (queued.successCallback != null)
            {
                queued.successCallback(new ResponseObjectHandler(response));
            }
        }

        /// <summary>
        /// Errors carry "code" (the HTTP status, 0 without a network) and "message".
        /// </summary>
        private static void Fail(QueuedRequest queued, int code, string message)
        {
            if (queued.errorCallback != null)
            {
                Hashtable error = new Hashtable();
                error["code"] = code;
                error["message"] = message;
                queued.errorCallback(error);
            }
        }
    }
}
