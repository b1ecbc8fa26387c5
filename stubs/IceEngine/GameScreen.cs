// Replacement for the maker's engine library (IceEngine), which cannot be had: the base of every screen.
using UnityEngine;

namespace IceEngine
{
    public class GameScreen : MonoBehaviour
    {
        [SerializeField]
        protected Animator transitionAnimator;
        internal bool activated;

        public virtual void Start()
        {
            if (ScreenManager.Instance != null)
            {
                ScreenManager.Instance.Adopt(this);
            }
        }

        public virtual void Update()
        {
        }

        public virtual void OnActivate()
        {
        }

        public virtual void OnDeactivate()
        {
        }

        /// <summary>Back closes this screen; a popup closes with false.</summary>
        public virtual void OnBackButton()
        {
            ScreenManager.Instance.Close(this, false);
        }
    }
}
