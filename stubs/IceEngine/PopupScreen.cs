// Replacement for the maker's engine library (IceEngine), which cannot be had: a popup that reports OK or cancel.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace IceEngine
{
    public class PopupScreen : GameScreen
    {
        public event Action<bool> OnClose;
        [SerializeField]
        protected Text title;
        [SerializeField]
        protected Text content;

        public virtual void OnEnable()
        {
        }

        public virtual void OnDisable()
        {
        }

        internal void SetTexts(string titleKey, string textKey, string extra)
        {
            if (title != null && !string.IsNullOrEmpty(titleKey))
            {
                title.text = Translate.String(titleKey);
            }
            if (content != null && !string.IsNullOrEmpty(textKey + extra))
            {
                content.text = Translate.String(textKey) + extra;
            }
        }

        internal void RaiseClose(bool ok)
        {
            if (OnClose != null)
            {
                OnClose(ok);
            }
        }

        public void ClosePopup(bool ok)
        {
            ScreenManager.Instance.Close(this, ok);
        }

        public void OnOk()
        {
            ClosePopup(true);
        }

        public void OnCancel()
        {
            ClosePopup(false);
        }
    }
}
