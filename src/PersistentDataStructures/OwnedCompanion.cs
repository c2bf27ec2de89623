/*
 * Links a user-owned companion to its Companion definition in
 * AllPersistentInfo.instance.allCompanions by companionId. Only companionId is serialized. The
 * definition is looked up when the id is set and again lazily on the first read of baseCompanion,
 * in both cases only while user data status is not NotAvailable. An id missing from the dictionary
 * yields a new Companion with a fixed name and a logged warning instead of null.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace PersistentDataStructures {
    public class OwnedCompanion {
        [JsonIgnore]
        int _companionId;
        [JsonProperty(PropertyName = "companionId")]
        public int companionId {
            get {
                return _companionId;
            }
            set {
                _companionId = value;
                // While user data is not available, _baseCompanion keeps its previous value and
                // the lookup is left to the baseCompanion getter.
                if (AllPersistentInfo.userDataStatus != AllPersistentInfo.UserDataStatus.NotAvailable) {
                    if (AllPersistentInfo.instance.allCompanions.ContainsKey(_companionId)) {
                        _baseCompanion = AllPersistentInfo.instance.allCompanions[_companionId];
                    } else {
                        _baseCompanion = new Companion();
                        _baseCompanion.name = "wut?";
                        Debug.LogWarning("This would be NullReference because of not finished companions functionality (1).");
                    }
                }
            }
        }

        [JsonIgnore]
        Companion _baseCompanion;
        [JsonIgnore]
        public Companion baseCompanion {
            get {
                // Resolves only when nothing is cached, so a cached companion stays even if
                // allCompanions changes later. It returns null while nothing is cached and user
                // data is not available.
                if (_baseCompanion == null && AllPersistentInfo.userDataStatus != AllPersistentInfo.UserDataStatus.NotAvailable) {
                    if (AllPersistentInfo.instance.allCompanions.ContainsKey(_companionId)) {
                        _baseCompanion = AllPersistentInfo.instance.allCompanions[_companionId];
                    } else {
                        _baseCompanion = new Companion();
                        _baseCompanion.name = "wut?";
                        Debug.LogWarning("This would be NullReference because of not finished companions functionality (2).");
                    }
                }

                return this._baseCompanion;
            }
        }

        public OwnedCompanion() { }

        public OwnedCompanion(int mId) {
            this.companionId = mId;
        }

        public override string ToString() { return companionId.ToString(); }
    }
}
