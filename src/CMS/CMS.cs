using System.Collections.Generic;
using System.Linq;

namespace CMS
{
    /// <summary>
    /// The entity database: every entity of Content, looked up by id.
    /// </summary>
    public static class CMS
    {
        private static readonly Dictionary<string, CMSEntity> _entities = new Dictionary<string, CMSEntity>();

        /// <summary>
        /// Loads the entities once; a second call before Unload keeps what is loaded.
        /// </summary>
        public static void Init()
        {
            if (_entities.Count > 0)
                return;

            foreach (CMSEntity entity in Content.Load())
            {
                _entities[entity.id] = entity;
            }
        }

        public static void Unload()
        {
            _entities.Clear();
        }

        /// <summary>
        /// Null for an unknown id.
        /// </summary>
        public static T Get<T>(string id) where T : CMSEntity
        {
            _entities.TryGetValue(id, out CMSEntity entity);
            return entity as T;
        }

        public static List<T> GetAll<T>() where T : CMSEntity
        {
            return _entities.Values.OfType<T>().ToList();
        }
    }
}
