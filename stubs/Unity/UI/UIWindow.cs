// Stand-in for the window base class of a third-party Unity UI package (UnityEngine.UI.UIWindow): a window that is
// Shown or Hidden (starting Hidden), with instant transitions that raise onTransitionComplete, and an escape-key
// action. Nothing is drawn or faded; a hidden window keeps its GameObject active, as in the package.
using System;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>A window shown and hidden from code or by the escape (back) key.</summary>
    public class UIWindow : MonoBehaviour, ISceneBuiltHandler
    {
        /// <summary>The visual states of a window.</summary>
        public enum VisualState
        {
            Shown,
            Hidden
        }

        /// <summary>What the escape key does to an open window.</summary>
        public enum EscapeKeyAction
        {
            None,
            Hide,
            BoundHide
        }

        /// <summary>Raised when a show or hide transition has finished, with the window and its new state.</summary>
        [Serializable]
        public class TransitionCompleteEvent : UnityEvent<UIWindow, VisualState>
        {
        }

        private int m_ShownFrame = -1;

        /// <summary>Raised after every show and hide (transitions are instant).</summary>
        public TransitionCompleteEvent onTransitionComplete = new TransitionCompleteEvent();

        /// <summary>What the escape key does while the window is open (Hide by default).</summary>
        public EscapeKeyAction escapeKeyAction { get; set; } = EscapeKeyAction.Hide;

        /// <summary>True while the window is shown.</summary>
        public bool IsOpen { get; private set; }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        /// <summary>An open window with an escape action hides on the escape key, except in the frame it was shown.</summary>
        private void Update()
        {
            if (escapeKeyAction != EscapeKeyAction.None && IsOpen && IsActive() && m_ShownFrame != Time.frameCount
                && Input.GetKeyDown(KeyCode.Escape))
            {
                Hide();
            }
        }

        /// <summary>Enabled and on a GameObject active in the hierarchy.</summary>
        protected bool IsActive()
        {
            return isActiveAndEnabled;
        }

        /// <summary>Shows the window.</summary>
        public virtual void Show()
        {
            Show(false);
        }

        /// <summary>Shows the window; does nothing when it is inactive or already shown.</summary>
        public virtual void Show(bool instant)
        {
            if (!IsActive() || IsOpen)
            {
                return;
            }
            m_ShownFrame = Time.frameCount;
            IsOpen = true;
            onTransitionComplete.Invoke(this, VisualState.Shown);
        }

        /// <summary>Hides the window; does nothing when it is inactive or already hidden.</summary>
        public void Hide()
        {
            if (!IsActive() || !IsOpen)
            {
                return;
            }
            IsOpen = false;
            onTransitionComplete.Invoke(this, VisualState.Hidden);
        }

        /// <summary>
        /// As the scenes did in the editor: wires onTransitionComplete to the component's own public
        /// WindowTransitionCompleted(UIWindow, UIWindow.VisualState) when its type has one.
        /// </summary>
        void ISceneBuiltHandler.OnSceneBuilt()
        {
            MethodInfo handler = GetType().GetMethod("WindowTransitionCompleted", BindingFlags.Public | BindingFlags.Instance, null,
                new[] { typeof(UIWindow), typeof(VisualState) }, null);
            if (handler != null)
            {
                onTransitionComplete.AddListener(handler.CreateDelegate<UnityAction<UIWindow, VisualState>>(this));
            }
        }
    }
}
