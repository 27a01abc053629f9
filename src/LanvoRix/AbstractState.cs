/*
 * Gives a Unity singleton component a saved state that lives under its own key in an IXBERO
 * Storage root. On Awake it either adopts the existing entry and copies saved values into fields
 * marked with PersistentAttribute, or it creates a new entry and lets OnNewGameState seed
 * defaults. The entry holds two stores: a free-form key/value dictionary read and written through
 * GetValue and SetValue, and a snapshot of persistent fields that reflection refreshes whenever
 * the storage raises OnSync. SetValue raises change events only when the value really differs, and
 * never while defaults are being seeded.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using IXBERO.Core;
using IXBERO.Storage;
using IXBERO.Scheduling;

namespace LanvoRix {
	public abstract class AbstractState<T> : SingletonMonobehaviour<T>
		where T : AbstractState<T>
	{
		/// <summary>
		/// These keys name the two inner dictionaries of the entry: one for free-form values, one
		/// for persistent field values keyed by field name.
		/// </summary>
		private const string DictionaryKey = "dictionary";
		private const string FieldsKey = "fields";

		private Dictionary<string, object> persistent;
		private Dictionary<string, object> persistentDictionary;
		private Dictionary<string, object> persistentFields;
		/// <summary>
		/// This list is built lazily on the first sync and then reused, so the reflection scan runs
		/// once per instance.
		/// </summary>
		private List<RuntimeFieldHandle> persistentFieldHandles;
		private Storage storage;
		/// <summary>
		/// This flag is true only during OnNewGameState, so SetValue stores defaults there without
		/// comparing or raising events.
		/// </summary>
		protected bool isNewState = false;

		public event ValueChangedHandler ValueChangedEvent;
		public event AnyValueChangedHandler AnyValueChangedEvent;

		protected abstract void OnNewGameState();
		protected abstract string GetStorageKey();
		protected abstract StorageLifecycle GetLifecycle();

		public delegate void ValueChangedHandler(string key, object oldValue, object newValue);
		public delegate void AnyValueChangedHandler();

		public static FieldInfo GetFieldFromHandle(RuntimeFieldHandle handle) {
			return FieldInfo.GetFieldFromHandle(handle);
		}

		public void FireValueChangedHandler(string key, object oldValue, object newValue) {
			if (this.ValueChangedEvent != null)
				this.ValueChangedEvent(key, oldValue, newValue);
			if (this.AnyValueChangedEvent != null)
				this.AnyValueChangedEvent();
		}

		public void FireAnyValueChangedEvent() {
			if (this.AnyValueChangedEvent != null)
				this.AnyValueChangedEvent();
		}

		/// <summary>
		/// loadState normally sets persistentDictionary already. This lazy path adds the inner
		/// dictionary when it is missing, and it relies on persistent having been set first.
		/// </summary>
		protected Dictionary<string, object> Persistent {
			get {
				if (persistentDictionary == null) {
					if (!persistent.ContainsKey(DictionaryKey))
						persistent.Add(DictionaryKey, new Dictionary<string, object>());

					persistentDictionary = (Dictionary<string, object>)persistent[DictionaryKey];
				}

				return persistentDictionary;
			}
		}

		/// <summary>
		/// The storage must be resolved before loadState, because loadState reads its Root and
		/// subscribes to its OnSync.
		/// </summary>
		protected override void Awake() {
			base.Awake();
			storage = Storage.Get(GetLifecycle());
			loadState();
		}

		protected virtual void Start() { }

		protected override void OnDestroy() {
			base.OnDestroy();
			
			// Only ValueChangedEvent subscribers are cleared here; AnyValueChangedEvent keeps its
			// list.
			ValueChangedEvent = null;

			// Unhooking stops later storage syncs from reading fields off this destroyed
			// component.
			if (storage != null)
				storage.OnSync -= syncToStorage;
		}
		
		public virtual V GetValue<V>(string key, V defaultvalue) {
			V ret = defaultvalue;
			object value;
			// The type test means a stored value of another type returns the default. For example,
			// a boxed int 5 read with V = long gives defaultvalue, because a boxed int is not a
			// long.
			if (Persistent.TryGetValue(key, out value) && value is V) {
				ret = (V)value;
			}
			return ret;
		}

		public virtual object GetValue(string key, object defaultValue) {
			object ret;
			if (!Persistent.TryGetValue(key, out ret))
				ret = defaultValue;

			return ret;
		}

		public virtual void SetValue(string key, object value) {
			if (isNewState) {
				Persistent[key] = value;
			} else {
				object oldValue;
				if (!Persistent.TryGetValue(key, out oldValue))
					oldValue = null;

				// object.Equals compares boxed values, so writing 5 over 5 changes nothing. A
				// missing key counts as null, so setting null on a missing key neither stores it
				// nor fires an event.
				if (!object.Equals(oldValue, value)) {
					Persistent[key] = value;
					OnValueChanged(key, oldValue, value);
				}
			}
		}

		protected virtual void OnValueChanged(string key, object oldValue, object newValue) {
			FireValueChangedHandler(key, oldValue, newValue);
		}

		private void loadState() {
			// game is continuing
			if (storage.Root.ContainsKey(GetStorageKey())) {
				//loaded game is first player or second player
				persistent = (Dictionary<string, object>)(storage.Root[GetStorageKey()]);

				// load persistent state
				if (!persistent.ContainsKey(DictionaryKey))
					persistent[DictionaryKey] = new Dictionary<string, object>();
				// A saved entry without one of the inner dictionaries is repaired in place, so the
				// cast below always finds a dictionary.
				persistentDictionary = (Dictionary<string, object>)persistent[DictionaryKey];

				if (!persistent.ContainsKey(FieldsKey))
					persistent[FieldsKey] = new Dictionary<string, object>();
				persistentFields = (Dictionary<string, object>)persistent[FieldsKey];

				// Fields receive the saved values before the sync handler is hooked, so no
				// snapshot can overwrite saved data with initializer values.
				syncToFields();
				storage.OnSync += syncToStorage;
			} else {
				// new game

				persistent = new Dictionary<string, object>();
				persistentFields = new Dictionary<string, object>();
				persistent[FieldsKey] = persistentFields;
				persistentDictionary = new Dictionary<string, object>();
				persistent[DictionaryKey] = persistentDictionary;
				// The new entry goes into Root now, so the next save includes it even if nothing
				// ever changes.
				storage.Root[GetStorageKey()] = persistent;

				storage.OnSync += syncToStorage;

				// this always gets the default value
				isNewState = true;
				// While the flag is set, SetValue calls made by OnNewGameState store directly and
				// fire no change events.
				OnNewGameState();
				isNewState = false;
			}
		}

		private void reflectOnPersistentFields() {
			persistentFieldHandles = new List<RuntimeFieldHandle>();
			Type type = this.GetType();
			// Only fields that GetFields reports for the runtime type are scanned, and IsDefined
			// is called with inherit set to false.
			FieldInfo[] fields = type.GetFields (BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy);
			for (int i = 0; i < fields.Length; i++) {
				if (fields [i].IsDefined (typeof(PersistentAttribute), false)) {
					persistentFieldHandles.Add (fields [i].GetFieldHandle());
				}
			}
		}

		private Dictionary<string, object> getFieldsDictionary() {
			// loadState always sets persistentFields, so this fallback only runs when the field
			// and the stored key are both absent.
			if (persistentFields == null && !persistent.ContainsKey (FieldsKey)) {
				persistent.Add (FieldsKey, new Dictionary<string, object> ());
				persistentFields = (Dictionary<string, object>)(persistent [FieldsKey]);
			}
			return persistentFields;
		}

		private void syncToStorage() {
			if (persistentFieldHandles == null)
				reflectOnPersistentFields ();
			if (persistent != null) {
				Dictionary<string, object> fieldsDictionary = getFieldsDictionary();
				foreach (RuntimeFieldHandle fieldHandle in persistentFieldHandles) {
					FieldInfo f = GetFieldFromHandle (fieldHandle);
					// Values are stored as returned, so a reference-type field and the storage
					// snapshot point to the same object.
					fieldsDictionary [f.Name] = f.GetValue(this);
				}
			}
		}
			
		private void syncToFields() {
			if (persistentFieldHandles == null)
				reflectOnPersistentFields ();
			if (persistent != null) {
				Dictionary<string, object> fieldsDictionary = getFieldsDictionary();
				foreach (RuntimeFieldHandle fieldHandle in persistentFieldHandles) {
					FieldInfo f = GetFieldFromHandle (fieldHandle);
					// A field with no saved entry keeps its current value, for example its
					// initializer.
					if (fieldsDictionary.ContainsKey (f.Name))
						f.SetValue (this, fieldsDictionary [f.Name]);
				}
			}
		}
	}
}
