using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using ixreLia.Audio;

namespace ixreLia.Internal
{
	/// <summary>
	/// Lives on a root object named "evriniaInternal" that survives scene loads; runs cross-thread
	/// queued actions on the main loop and turns focus/pause/quit into one deduplicated
	/// activated/deactivated event.
	/// </summary>
	[AddComponentMenu("ixreLia/Internal/evriniaManager MonoBehaviour")]
	public class evriniaManagerMonoBehaviour : MonoBehaviour
	{
		//! no need to initially execute focus events for this script
		[NonSerialized]
		public bool skipActivated;
		[NonSerialized]
		public bool skipDeactivated;
		
		/// <summary>
		/// Unscaled time of the last activated and deactivated dispatch; a second call in the same
		/// frame compares equal and is dropped.
		/// </summary>
		float	lastTimeCalledActivated	= -1f;
		float	lastTimeCalledDeactivated = -1f;

		event Action _onUpdate;
		public event Action onUpdate 			{ add { _onUpdate += value;				} remove { _onUpdate -= value;				} }
		event Action<bool> _onApplicationPause;
		public event Action<bool> onApplicationPause { add { _onApplicationPause += value;	} remove { _onApplicationPause -= value;	} }
		event Action _onApplicationQuit;
		public event Action onApplicationQuit 	{ add { _onApplicationQuit += value;	} remove { _onApplicationQuit -= value;		} }
		event Action _onSceneLoaded;
		public event Action onSceneLoaded		{ add { _onSceneLoaded += value;		} remove { _onSceneLoaded -= value;			} }
		Action<bool>	_OnApplicationFocus;
		event Action _onDestroy;
		public event Action onDestroy			{ add { _onDestroy += value;			} remove { _onDestroy -= value;				} }
		event Action<bool> _onApplicationFocusOrUnpause;
		public event Action<bool> onApplicationFocusOrUnpause { 
			add { _onApplicationFocusOrUnpause += value;	} remove { _onApplicationFocusOrUnpause -= value; }
		}

	    /// <summary>
	    /// Finds the object by root path first so a manually placed component is reused;
	    /// InternalInit runs only when this getter adds the component.
	    /// </summary>
	    static evriniaManagerMonoBehaviour _instance = null;
	    public static evriniaManagerMonoBehaviour instance { get {
	        if (object.ReferenceEquals(null, _instance)) {
				var evriniaInternal = GameObject.Find("/evriniaInternal");
				if (evriniaInternal != null) {
					_instance = evriniaInternal.GetComponent<evriniaManagerMonoBehaviour>();
					if (_instance == null) {
						_instance = evriniaInternal.AddComponent<evriniaManagerMonoBehaviour>();
						_instance.InternalInit();
					}
				} else {
		            evriniaInternal = new GameObject("evriniaInternal");
		            _instance = evriniaInternal.AddComponent<evriniaManagerMonoBehaviour>();
					_instance.InternalInit();
				}
				// Applied in every branch, including a pre-existing object, so the singleton is
				// never lost on scene change.
				DontDestroyOnLoad(evriniaInternal);
	        }
	        return _instance; 
	        } }
			
		public static bool handleBackgroundMusicEvents = false;
			
		public void Init()
		{}
			
		/// <summary>
		/// Music starts muted when this class handles music events; later turnMusicOn calls set
		/// mute to the inverse of the flag.
		/// </summary>
		private void InternalInit() {
			if (handleBackgroundMusicEvents) {
				AudioManager.instance.muteMusic = true;
			}
			
			Utils.turnMusicOn += delegate(bool musicOn) {
				AudioManager.instance.muteMusic = !musicOn;
			};
		}

        void Awake()
        {
			StartCoroutine(AwakeCoroutine());
        }
		
		/// <summary>
		/// Waits one frame so subscribers added right after creation still receive the initial
		/// activated event.
		/// </summary>
		IEnumerator AwakeCoroutine() {
			yield return null;
			OnApplicationFocusOrUnpause(true);
		}

	    void Start()
	    {
		}

	    void OnDestroy() {
			if (_onDestroy != null) _onDestroy();
	    }

        void OnApplicationQuit() {
            // Quit is reported as a deactivation before the quit event, so deactivation listeners
            // also run on exit.
            OnApplicationFocusOrUnpause(false);
			if (_onApplicationQuit != null) _onApplicationQuit();
		}

        void OnLevelWasLoaded() {
			if (_onSceneLoaded != null) _onSceneLoaded();
		}

		//! buffers for run-time added events to track from different threads
		static object _queueLock = new object();
		private static List<Tuple<Action<object>, object>>	_queuedEvents		= new List<Tuple<Action<object>, object>>();
		private static List<Tuple<Action<object>, object>>	_executingEvents	= new List<Tuple<Action<object>, object>>();

        void Update() {
            if (_onUpdate != null) _onUpdate();

			// A skip requested outside a focus callback marks this frame as already handled, so a
			// focus event later in the same frame is ignored.
			if (skipActivated) {
				lastTimeCalledActivated = Time.unscaledTime;
				skipActivated = false;
			}

			if (skipDeactivated) {
				lastTimeCalledDeactivated = Time.unscaledTime;
				skipDeactivated = false;
			}

			// Only the move from queue to execution list is locked; actions run unlocked, so they
			// may queue more work, which runs next frame.
			lock (_queueLock) {
				//! prepare queued events for execution
				if (_queuedEvents.Count > 0) {
					while(_queuedEvents.Count > 0) {
						var ev = _queuedEvents[0];
						_executingEvents.Add(ev);
						_queuedEvents.RemoveAt(0);
					}
				}
			}

			//! all queued events are run sequentially not changing their initial event call order (!invoke all events in queue till all are executed! other events that are to be queued will be waiting)
			//! though some of the inner methods may be asynchronous or delayed some you explicitly expected to be handled immediately 
			while(_executingEvents.Count > 0) {
				//! if there are some actions prepared in the action list
				//! then execute them one by one
				var ev = _executingEvents[0];
				// Removed before invoking so an action that throws is not rerun next frame; the
				// remaining actions stay for the next Update.
				_executingEvents.RemoveAt(0);
				ev.Item1(ev.Item2);
			}
        }

        void OnApplicationFocusOrUnpause(bool activated) {
            if (activated) {
				if (skipActivated) {
					lastTimeCalledActivated = Time.unscaledTime;
					skipActivated = false;
				}
                // Equal timestamps mean focus and unpause arrived in the same frame; only the
                // first is dispatched.
                if (lastTimeCalledActivated == Time.unscaledTime) return;
                lastTimeCalledActivated = Time.unscaledTime;
				
				if (_onApplicationFocusOrUnpause != null) _onApplicationFocusOrUnpause(activated);
				
				// Mutes first, then lets Utils decide whether music may play again.
				if (handleBackgroundMusicEvents) {
					AudioManager.instance.muteMusic = true;
					Utils.TryTurnMusicOn();
				}
            } else {
				if (skipDeactivated) {
					lastTimeCalledDeactivated = Time.unscaledTime;
					skipDeactivated = false;
				}
                if (lastTimeCalledDeactivated == Time.unscaledTime) return;
                lastTimeCalledDeactivated = Time.unscaledTime;

				if (_onApplicationFocusOrUnpause != null) _onApplicationFocusOrUnpause(activated);
            }
        }

		/// <summary>
		/// Focus changes are not dispatched here; pause drives the activated/deactivated event.
		/// </summary>
		protected IEnumerator OnApplicationFocus(bool focusStatus) {
			//! events on BB when could not handle these
			if (Time.unscaledTime <= 0.0000001f) yield return null;
        }
		
		protected IEnumerator OnApplicationPause(bool pauseStatus) {
			//! events on BB when could not handle these
			if (Time.unscaledTime <= 0.0000001f) {
				yield return null;
			} else {
				if (_onApplicationPause != null) _onApplicationPause(pauseStatus);
				
				//! fix for editor issues when later on application restarts are not initiated
				if(Native.Android.instance._isMusicActiveWasChecked == true && pauseStatus == false) {
					Native.Android.instance._isMusicActiveWasChecked = false;
				}

				// Unpause counts as activation, pause as deactivation.
				OnApplicationFocusOrUnpause(!pauseStatus);
			}
		}
		
		public static void StaticQueueEvent(Action<object> action, object param) {
			lock (_queueLock) {
				_queuedEvents.Add(new Tuple<Action<object>, object>(action, param));
			}
		}
		
		public void QueueEvent(Action<object> action, object param) {
			lock (_queueLock) {
				_queuedEvents.Add(new Tuple<Action<object>, object>(action, param));
			}
		}
		
		/// <summary>
		/// The delay starts when Update drains the queue, not at the call, and is measured in
		/// unscaled time, so the total wait is at least delayInSeconds plus up to one frame.
		/// </summary>
		public void QueueEvent(Action<object> action, object param, float delayInSeconds) {
			lock (_queueLock) {
				//! queue event with lags when ready to run in events queue
				_queuedEvents.Add(new Tuple<Action<object>, object>(delegate(object obj) {
					StartCoroutine(DelaySeconds(action, param, delayInSeconds));
				}, param));
			}
		}
		
		/// <summary>
		/// Accumulates unscaledDeltaTime, so time scale and pause do not stretch it; a delay of
		/// zero or less calls the action without waiting a frame.
		/// </summary>
		public static IEnumerator DelaySeconds(Action<object> action, object parameter, float delayInSeconds) {
			var waitedTime = 0f;
			while(waitedTime < delayInSeconds) {
				yield return null;
				waitedTime += Time.unscaledDeltaTime;
			}
			action(parameter);
		}
	}
}
