/*
 * Pairs a model entity with its view and answers type and name queries by delegating to the model.
 */
using System;
using UnityEngine;

namespace Core.Base
{
    [Serializable]
    public class ObjectState : CompositeState
    {
        public CMSEntity model;
        public ViewBase view;

        /// <summary>
        /// Destroys only the view's GameObject and does nothing when there is no view; the model
        /// and components are left untouched.
        /// </summary>
        public void DestroySafely()
        {
            if (this.view != null)
            {
                UnityEngine.Object.Destroy(this.view.gameObject);
            }
        }

        public bool Is<T>() where T : EntityComponentDefinition, new()
        {
            return this.Is<T>(out _);
        }

        public bool Is<T>(out T t) where T : EntityComponentDefinition, new()
        {
            // Assumes model is set; unlike view, it is not checked for null.
            return this.model.Is<T>(out t);
        }

        /// <summary>
        /// Returns the TagName component's name when the model has one, otherwise an empty string.
        /// </summary>
        public string GetName()
        {
            TagName tagName;
            if (!this.model.Is(out tagName))
            {
                return string.Empty; 
            }

            return tagName.name;
        }
    }
}
