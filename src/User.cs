/*
 * Wraps a user entity, gives fallback values when it is absent, and resolves the nation and
 * profile records the entity refers to. SetEntity must run to fill these lookups and the favorite
 * card. Preload then queues their icons.
 */
using Ext.Unity3D.Cdn;
using Quaretra.Network.Model.Entity;
using DownloadPath = Ext.Unity3D.Cdn.WWWFile.DownloadPath;

namespace Quaretra {
    public class User {
        private ProfileDataWrapper.Data profileData;
        private NationDataWrapper.Data nationData;

        /// <summary>
        /// Leaves Entity null, so every getter returns its fallback until SetEntity is called.
        /// </summary>
        public User() {

        }
        public User(IUser entity) {
            SetEntity(entity);
        }

        public IUser Entity {
            get; private set;
        }

        public long ObjectId {
            // Without an entity, ids and codes fall back to -1, text to an empty string and Level
            // to 1.
            get { return Entity != null? Entity.objectId : -1L; }
        }

        public string Name {
            get { return Entity != null ? Entity.nickname : string.Empty; }
        }

        public int Level {
            get { return Entity != null ? Entity.level : 1; }
        }

        public string ConditionMessage {
            get { return Entity != null ? Entity.conditionMessage : string.Empty; }
        }

        public short NationCode {
            get { return Entity == null || Entity.nationCode == null ? (short)-1 : Entity.nationCode.Value; }
        }

        public NationDataWrapper.Data NationData {
            get; private set;
        }

        public DownloadPath NationImagePath {
            get { return NationData != null? NationData.IconImagePath : null; }
        }

        public long ProfileCode {
            get { return Entity == null || Entity.profileCode == null ? -1L : Entity.profileCode.Value; }
        }

        public ProfileDataWrapper.Data ProfileData {
            get; private set;
        }

        public DownloadPath ProfileImagePath {
            get { return ProfileData != null ? ProfileData.IconImagePath : null; }
        }

        public Card FavoriteCard {
            get; private set;
        }

        public void SetEntity(IUser entity) {
            // Entity is set first because NationCode and ProfileCode read it; a missing code
            // passes -1 to the lookups.
            Entity = entity;
            NationData = NationDataWrapper.GetData(NationCode);
            ProfileData = ProfileDataWrapper.GetData(ProfileCode);
            // A new Card is built on every call from the entity's favoriteCard.
            FavoriteCard = new Card(entity.favoriteCard);
        }

        public void Preload(string key) {
            // Either path is null when its lookup found no record.
            PreloadControl.AddDownloadPath(key, NationImagePath);
            PreloadControl.AddDownloadPath(key, ProfileImagePath);
        }
    }
}
