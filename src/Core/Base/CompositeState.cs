/*
 * Lets an object hold a small list of typed components and fetch one by type.
 */
using System;
using System.Collections.Generic;

namespace Core.Base
{
    //  ECS Лайт
    //  https://www.habr.com/ru/articles/697926/
    [Serializable]
    public class CompositeStateEntity
    {
    }

    public class CompositeState
    {
        public List<CompositeStateEntity> components = new(4);

        /// <summary>
        /// Returns the first component assignable to T; if there is none, it appends a new T, so
        /// repeated calls return the same instance.
        /// </summary>
        public T Get<T>() where T : CompositeStateEntity, new()
        {
            foreach (CompositeStateEntity c in this.components)
            {
                T t = c as T;
                if (t != null)
                {
                    return t;
                }
            }

            var t2 = new T();
            this.components.Add(t2);

            return t2;
        }
    }
}
