/*
 * A plain-class singleton with the same saved-state design as the component version, built the
 * first time Singleton.Instance is read. Its constructor resolves storage and loads or creates the
 * entry under GetStorageKey. Saved values are copied into fields marked with PersistentAttribute,
 * or OnNewGameState seeds defaults. After that, each storage OnSync snapshots those fields back
 * into the entry. Nothing in the class removes the SyncToStorage subscription, so the instance
 * stays hooked to the storage.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using IXBERO.Storage;

namespace LanvoRix	
{
	public abstract class StatefulSingleton<T> : Singleton<T>
		where T : StatefulSingleton<T>, new()
	{
		private const string DictionaryKey = "dictionary";
		private const string FieldsKey = "fields";

		private Dictionary<string, object> _persistent;
		private Dictionary<string, object> _persistentDictionary;
		private Dictionary<string, object> _persistentFields;
		private List<RuntimeFieldHandle> _persistentFieldHandles;
		private Storage _storage;
		protected bool _isNewState = false;

		public event ValueChangedHandler ValueChangedEvent;
		public event AnyValueChangedHandler AnyValueChangedEvent;

		protected abstract void OnNewGameState();
		protected abstract string GetStorageKey();
		protected abstract StorageLifecycle GetLifecycle();

		public delegate void ValueChangedHandler(string key, object oldValue, object newValue);
		public delegate void AnyValueChangedHandler();

		protected StatefulSingleton()
		{
			// These are virtual calls made from the base constructor. The derived field
			// initializers have run, but the derived constructor body has not, so GetLifecycle,
			// GetStorageKey and OnNewGameState must not depend on anything that body sets.
			_storage = Storage.Get(GetLifecycle());
			LoadState();
		}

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
		
		public Dictionary<string, object> Persistent {
			get {
				if (_persistentDictionary == null) {
					if (!_persistent.ContainsKey(DictionaryKey))
						_persistent.Add(DictionaryKey, new Dictionary<string, object>());

					_persistentDictionary = (Dictionary<string, object>)_persistent[DictionaryKey];
				}

				// The property is public, so callers can edit the dictionary directly; such edits
				// bypass SetValue and raise no change events.
				return _persistentDictionary;
			}
		}

		public virtual object GetValue (string key) {
			// The default is null, so a missing key and a stored null look the same to callers.
			return GetValue (key, null);
		}

		public virtual object GetValue (string key, object defaultValue) {
			object ret;
			if (!Persistent.TryGetValue(key, out ret))
				ret = defaultValue;
			
			return ret;
		}

		public virtual void SetValue(string key, object value) {
			if (_isNewState) {
				Persistent[key] = value;
			} else {
				object oldValue;
				if (!Persistent.TryGetValue(key, out oldValue))
					oldValue = null;
				
				// A missing key counts as null, so setting null on a missing key is a no-op. Equal
				// boxed values, such as 3 and 3, raise no event.
				if (!object.Equals(oldValue, value)) {
					Persistent[key] = value;
					OnValueChanged(key, oldValue, value);
				}
			}
		}

		protected virtual void OnValueChanged(string key, object oldValue, object newValue) {
			FireValueChangedHandler(key, oldValue, newValue);
		}
		
		private void LoadState() {

			// game is continuing
			if (_storage.Root.ContainsKey(GetStorageKey())) {
				//loaded game is first player or second player
				_persistent = (Dictionary<string, object>)(_storage.Root[GetStorageKey()]);

				// load persistent state
				if (!_persistent.ContainsKey(DictionaryKey))
					_persistent[DictionaryKey] = new Dictionary<string, object>();
				// A saved entry missing an inner dictionary gets a fresh one, so the casts here
				// always find a dictionary.
				_persistentDictionary = (Dictionary<string, object>)_persistent[DictionaryKey];

				if (!_persistent.ContainsKey(FieldsKey))
					_persistent[FieldsKey] = new Dictionary<string, object>();
				_persistentFields = (Dictionary<string, object>)_persistent[FieldsKey];

				// Fields are loaded before the sync hook is added, so the first snapshot holds
				// saved values, not initializer values.
				SyncToFields ();
				_storage.OnSync += SyncToStorage;
			} else {
				// new game

				_persistent = new Dictionary<string, object>();
				_persistentFields = new Dictionary<string, object>();
				_persistent[FieldsKey] = _persistentFields;
				_persistentDictionary = new Dictionary<string, object>();
				_persistent[DictionaryKey] = _persistentDictionary;
				// The entry is registered before the defaults are seeded, so values written by
				// OnNewGameState already sit inside the stored entry.
				_storage.Root[GetStorageKey()] = _persistent;

				_storage.OnSync += SyncToStorage;

				// this always gets the default value
				_isNewState = true;
				// SetValue checks _isNewState and skips comparisons and events while the defaults
				// are written.
				OnNewGameState();
				_isNewState = false;
			}
		}

		private void ReflectOnPersistentFields() {
			_persistentFieldHandles = new List<RuntimeFieldHandle>();
			Type type = this.GetType();
			// Only fields that GetFields reports for the runtime type are scanned. The attribute
			// check below ignores inherited attribute declarations.
			FieldInfo[] fields = type.GetFields (BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy);
			for (int i = 0; i < fields.Length; i++) {
				if (fields [i].IsDefined (typeof(PersistentAttribute), false)) {
					_persistentFieldHandles.Add (fields [i].GetFieldHandle());
				}
			}
		}

		private Dictionary<string, object> GetFieldsDictionary() {
			// LoadState always sets _persistentFields, so this branch only creates a dictionary
			// when both the field and the key are missing.
			if (_persistentFields == null && !_persistent.ContainsKey (FieldsKey)) {
				_persistent.Add (FieldsKey, new Dictionary<string, object> ());
				_persistentFields = (Dictionary<string, object>)(_persistent [FieldsKey]);
			}
			return _persistentFields;
		}

		private void SyncToStorage() {
			if (_persistentFieldHandles == null)
				ReflectOnPersistentFields ();
			if (_persistent != null) {
				Dictionary<string, object> fieldsDictionary = GetFieldsDictionary();
				foreach (RuntimeFieldHandle fieldHandle in _persistentFieldHandles) {
					FieldInfo f = GetFieldFromHandle (fieldHandle);
					// Entries are keyed by field name and overwritten on every sync, so the
					// snapshot always reflects the latest field values.
					fieldsDictionary [f.Name] = f.GetValue(this);
				}
			}
		}
			
		private void SyncToFields() {
			if (_persistentFieldHandles == null)
				ReflectOnPersistentFields ();
			if (_persistent != null) {
				Dictionary<string, object> fieldsDictionary = GetFieldsDictionary();
				foreach (RuntimeFieldHandle fieldHandle in _persistentFieldHandles) {
					FieldInfo f = GetFieldFromHandle (fieldHandle);
					// A field absent from the snapshot keeps its current value instead of being
					// reset.
					if (fieldsDictionary.ContainsKey (f.Name))
						f.SetValue (this, fieldsDictionary [f.Name]);
				}
			}
		}
	}
}
