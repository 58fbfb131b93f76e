using UnityEngine;

namespace Core.Factories
{
    /// <summary>
    /// Базовый класс для всех View фабрик с поддержкой кеширования префабов.
    /// </summary>
    public abstract class ViewFactoryBase<TView> where TView : Component
    {
        private TView _prefab;

        /// <summary>
        /// Путь к префабу в Resources.
        /// </summary>
        protected abstract string PrefabPath { get; }

        /// <summary>
        /// Получает префаб с кешированием.
        /// </summary>
        protected TView Prefab
        {
            get
            {
                // Unity's == also counts a destroyed prefab as null, and a failed load stays null,
                // so each access retries Resources.Load.
                if (_prefab == null)
                {
                    _prefab = Resources.Load<TView>(PrefabPath);
                }
                return _prefab;
            }
        }

        /// <summary>
        /// Очищает кеш префаба.
        /// </summary>
        public void ClearCache()
        {
            // The next Prefab access loads it again from PrefabPath.
            _prefab = null;
        }
    }
}
