/*
 * A Unity view component tracks an interactable flag, which subclasses may extend, and offers a
 * typed cast helper.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Core.Base
{
    public class ViewBase : MonoBehaviour
    {
        protected bool interactable = true;
        
        public virtual void SetInteractable(bool state)
        {
            interactable = state;
        }
        
        /// <summary>
        /// Yields null rather than throwing when this view is not a T.
        /// </summary>
        public T As<T>() where T : ViewBase => this as T;
    }
}
