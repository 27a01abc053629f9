using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using IXBERO.Core;
using IXBERO.Scheduling;
using IXBERO.Storage;
using IXBERO.Networking;

namespace LanvoRix {
	/// <summary>
	/// Base for asking the player to rate the app. Subclasses decide when a popup is convenient and
	/// how it is drawn. The popup is offered only after an event token marks the player as
	/// interesting, the app has run for at least a minute, no popup was shown in the last 7 days,
	/// and no build has been reviewed.
	/// </summary>
	public abstract class RatingRequestManager : IRatingRequestManager {
		// constants
		private const int MinimalUserSessionLengthForPopupMinutes = 1;
		private const int MinimumWaitTimeForPopupAfterInteresingEventSeconds = 2;
		private const int MaximumWaitTimeForPopupAfterInteresingEventSeconds = 8;
		private const int TryShowPopupDurationSeconds = 30; // Show popup for 30 seconds altogether
		private const int DaysAfterRatingDismissalToShowNewPopup = 7;
		private const string LastShownKey = "LastShown_persistentkey";
		private const string UserInterestingForReviewKey = "UserInterestingForReview_persistentkey";
		private const string LastVersionReviewedKey = "LastVersionReviewed_persistentkey";
		private const string NewAdjustEventAfterLastReviewRequestKey = "NewAdjustEventAfterLastReviewRequestKey_persistentkey";
		private const StorageLifecycle LocalStorageLifecycle = StorageLifecycle.Player;
		
		// local variables
		private IEnumerator _getRatedCoroutine;
		private MonoBehaviour _anyMB;
		private INativeBindings _nativeBindings;
		protected Messenger _messenger;
		private string _appID;
		private int _buildVersion;
		
		// properties
		protected abstract bool IsRatingRequestPopupConvenient { get; }

		private DateTime LastShown
		{
			get
			{
				// use fabric directly in order to have a faster access to the storage
				Dictionary<string, object> rootDict = Storage.Get(LocalStorageLifecycle).Root;
				if (rootDict.ContainsKey(LastShownKey))
				{
					string dateString = (string)rootDict[LastShownKey];
					// The setter stores the value as round-trip text in the invariant culture, so
					// it reads back the same whatever culture the device has now.
					DateTime lastShown = DateTime.Parse(dateString, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
					return lastShown;
				}
				
				// No stored value gives tick 0 (year 1), which is always more than 7 days ago.
				return new DateTime(0);
			}
			set
			{
				// use fabric directly in order to have a faster access to the storage
				Storage.Get(LocalStorageLifecycle).Root[LastShownKey] = value.ToString("o", CultureInfo.InvariantCulture);
			}			
		}
		
		private bool MayShowReviewPopup
		{
			get
			{
				// Every call reads storage for each condition, so the check reflects changes made
				// elsewhere.
				return
					UserInterestingForReview &&
						!ReviewPopupHasBeenShownLately &&
						UserSessionLongEnough &&
						!UserHasReviewed;
			}
		}
		
		private bool UserSessionLongEnough
		{
			// realtimeSinceStartup counts seconds since the app launched, so 1 minute means 60
			// seconds.
			get { return (Time.realtimeSinceStartup >= MinimalUserSessionLengthForPopupMinutes * 60); }
		}
		
		private bool ReviewPopupHasBeenShownLately
		{
			// Example: a popup shown at noon UTC on day 0 blocks new popups until noon UTC on day
			// 7, whatever the answer was.
			get { return (DateTime.UtcNow < LastShown + TimeSpan.FromDays(DaysAfterRatingDismissalToShowNewPopup)); }
		}
		
		public bool UserInterestingForReview
		{
			get
			{
				// use fabric directly in order to have a faster access to the storage
				Dictionary<string, object> rootDict = Storage.Get(LocalStorageLifecycle).Root;
				if (rootDict.ContainsKey(UserInterestingForReviewKey))
				{
					return (bool)rootDict[UserInterestingForReviewKey];
				}
				
				return false;
			}
			set
			{
				// use fabric directly in order to have a faster access to the storage
				Storage.Get(LocalStorageLifecycle).Root[UserInterestingForReviewKey] = value;
			}
		}

		private bool NewAdjustEventAfterLastReviewRequest
		{
			get
			{
				// use fabric directly in order to have a faster access to the storage
				Dictionary<string, object> rootDict = Storage.Get(LocalStorageLifecycle).Root;
				if (rootDict.ContainsKey(NewAdjustEventAfterLastReviewRequestKey))
				{
					return (bool)rootDict[NewAdjustEventAfterLastReviewRequestKey];
				}

				return false;
			}
			set
			{
				// use fabric directly in order to have a faster access to the storage
				Storage.Get(LocalStorageLifecycle).Root[NewAdjustEventAfterLastReviewRequestKey] = value;
			}			
		}
		
		private int LastVersionReviewed
		{
			get
			{
				// use fabric directly in order to have a faster access to the storage
				Dictionary<string, object> rootDict = Storage.Get(LocalStorageLifecycle).Root;
				if (rootDict.ContainsKey(LastVersionReviewedKey))
				{
					return (int)rootDict[LastVersionReviewedKey];
				}
				
				return 0;
			}
			set
			{
				// use fabric directly in order to have a faster access to the storage
				Storage.Get(LocalStorageLifecycle).Root[LastVersionReviewedKey] = value;
			}			
		}
		
		public bool UserHasReviewed
		{
			// Any stored build number counts as reviewed. A build version of 0 reads as not
			// reviewed.
			get { return (LastVersionReviewed != 0); }
		}		
		
		// constructor
		public RatingRequestManager(MonoBehaviour anyMonoBehaviour, INativeBindings nativeBindings, Messenger messenger, string appID, int buildVersion)
		{
			InitializeInternalVariables();
			
			// stores dependencies
			_anyMB = anyMonoBehaviour;
			_nativeBindings = nativeBindings;
			_appID = appID;
			_buildVersion = buildVersion;
            _messenger = messenger;
		}
		
		// public
		public void NotifyInterestingEvent()
		{
			// A non-null coroutine means an attempt is already pending, so repeated events do not
			// stack popups.
			if (_getRatedCoroutine == null && MayShowReviewPopup)
			{
				_getRatedCoroutine = TryGetRatedCoroutine();
				
				if (_anyMB != null) {
					_anyMB.StartCoroutine(_getRatedCoroutine);
				}
				else {
					Debug.LogError("MonoBehaviour has been destroyed, cannot start RatedCoroutine");	
				}
			}
		}
			
				
		// private
		private void InitializeInternalVariables()
		{
			_getRatedCoroutine = null;
			
			// subscribe to server Adjust event token
			EdwinServerEventHandler.RecievedNewNonRegisteredEventToken += HandleRecievedNewEventToken;
		}	
		
		~RatingRequestManager()
		{
			EdwinServerEventHandler.RecievedNewNonRegisteredEventToken -= HandleRecievedNewEventToken;
		}
		
		private IEnumerator TryGetRatedCoroutine()
		{		
			// The int overload excludes the maximum, so the delay is 2 to 7 whole seconds.
			int startDelay = UnityEngine.Random.Range(MinimumWaitTimeForPopupAfterInteresingEventSeconds, MaximumWaitTimeForPopupAfterInteresingEventSeconds); // For better timing - wait a bit to let the user calm down first
			yield return new WaitForSeconds(startDelay);
			
			Debug.Log("Trying to show get rated popup.");
			
			// Show popup for 30 seconds altogether, if ratingRequestManager is ready
			int count = TryShowPopupDurationSeconds;
			// Up to 30 checks, about one per second. With the start delay, an attempt gives up
			// after roughly 32 to 37 seconds.
			while (count > 0)
			{
				if (IsRatingRequestPopupConvenient)
				{
					ShowRatingRequestPopupWrapper(HandleRatingRequestAnswer);
					// Cleared so a later interesting event can start a new attempt.
					_getRatedCoroutine = null;
					yield break;
				}
				
				// Popup cannot be shown right now, wait a bit to try again
				count--;
				yield return new WaitForSeconds(1);
			}
			
			_getRatedCoroutine = null;
		}
		
		// callback
		private void HandleRatingRequestAnswer(bool userWantsToRate) 
		{
			if (userWantsToRate)
			{
				OpenRatingScreen();
				HandleRated();								
			}
			else
			{
				// Declining clears the interest flag. The next event token sets it back to true.
				UserInterestingForReview = false; // mark, do not ask again
			}			
		}
		
		// helper
		private void OpenRatingScreen()
		{
            _messenger.Invoke(new RatingScreenEvent("RateGame"));
			
			// for iOS: rate UID must be passed along
			_nativeBindings.RateThisApp(_appID, string.Empty, string.Empty);					
		}
		
		private void HandleRated()
		{
			LastVersionReviewed = _buildVersion;
		}

		private void ShowRatingRequestPopupWrapper(Action<bool> answerCallback)
		{
            _messenger.Invoke(new RatingScreenEvent("RatingRequestPopup"));
			
			ShowRatingRequestPopup(answerCallback);
			// Recorded after the popup is requested, whatever the answer, and this starts the
			// 7-day window.
			LastShown = DateTime.UtcNow;		
		}
		
		protected abstract void ShowRatingRequestPopup(Action<bool> answerCallback);

        public class RatingScreenEvent
		{
			public RatingScreenEvent(string screenName) { ScreenName = screenName; }

			public string ScreenName { get; private set; }
		}
		
		private void HandleRecievedNewEventToken(string token)
		{
			// Once the owner is destroyed, let go of the static event so this manager can be
			// collected.
			if (_anyMB == null)
			{
				EdwinServerEventHandler.RecievedNewNonRegisteredEventToken -= HandleRecievedNewEventToken;
				return;
			}
			Debug.Log("Recieved new event token! Token: " + token);
			// Every new event token marks the player as interesting, including one after a
			// decline.
			UserInterestingForReview = true;
		}
	}
}
