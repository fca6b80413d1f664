// Stand-in for the window base class of a third-party Unity UI package (UnityEngine.UI.UIWindow): a window that is
// Shown or Hidden (starting Hidden), with instant transitions that raise onTransitionComplete, and an escape-key
// action. Nothing is drawn or faded; a hidden window keeps its GameObject active, as in the package.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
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

        private const string HandlerName = "WindowTransitionCompleted";

        /// <summary>The listener the scenes wire: calls the window's own public WindowTransitionCompleted.</summary>
        private static readonly UnityAction<UIWindow, VisualState> s_OwnHandler = CallOwnHandler;

        [SerializeField] private EscapeKeyAction m_EscapeKeyAction = EscapeKeyAction.Hide;
        private VisualState m_CurrentVisualState = VisualState.Hidden;
        private int m_ShownFrame = -1;

        /// <summary>Raised after every show and hide (transitions are instant).</summary>
        public TransitionCompleteEvent onTransitionComplete = new TransitionCompleteEvent();

        /// <summary>What the escape key does while the window is open (Hide by default).</summary>
        public EscapeKeyAction escapeKeyAction
        {
            get { return m_EscapeKeyAction; }
            set { m_EscapeKeyAction = value; }
        }

        /// <summary>True while the window is shown.</summary>
        public bool IsOpen
        {
            get { return m_CurrentVisualState == VisualState.Shown; }
        }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        /// <summary>An open window with an escape action hides on the escape key, except in the frame it was shown.</summary>
        protected virtual void Update()
        {
            if (m_EscapeKeyAction == EscapeKeyAction.None || !IsOpen || !IsActive())
            {
                return;
            }
            if (m_ShownFrame == Time.frameCount)
            {
                return;
            }
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Hide();
            }
        }

        /// <summary>Enabled and on a GameObject active in the hierarchy.</summary>
        protected virtual bool IsActive()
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
            if (!IsActive() || m_CurrentVisualState == VisualState.Shown)
            {
                return;
            }
            m_ShownFrame = Time.frameCount;
            TransitionTo(VisualState.Shown);
        }

        /// <summary>Hides the window.</summary>
        public virtual void Hide()
        {
            Hide(false);
        }

        /// <summary>Hides the window; does nothing when it is inactive or already hidden.</summary>
        public virtual void Hide(bool instant)
        {
            if (!IsActive() || m_CurrentVisualState == VisualState.Hidden)
            {
                return;
            }
            TransitionTo(VisualState.Hidden);
        }

        private void TransitionTo(VisualState state)
        {
            m_CurrentVisualState = state;
            if (onTransitionComplete != null)
            {
                onTransitionComplete.Invoke(this, state);
            }
        }

        /// <summary>
        /// As the scenes did in the editor: wires onTransitionComplete to the component's own public
        /// WindowTransitionCompleted(UIWindow, UIWindow.VisualState) when its type has one.
        /// </summary>
        void ISceneBuiltHandler.OnSceneBuilt()
        {
            if (FindOwnHandler(GetType()) == null)
            {
                return;
            }
            if (onTransitionComplete == null)
            {
                onTransitionComplete = new TransitionCompleteEvent();
            }
            if (!onTransitionComplete.HasListener(s_OwnHandler))
            {
                onTransitionComplete.AddListener(s_OwnHandler);
            }
        }

        private static MethodInfo FindOwnHandler(Type type)
        {
            return type.GetMethod(HandlerName, BindingFlags.Public | BindingFlags.Instance, null,
                new[] { typeof(UIWindow), typeof(VisualState) }, null);
        }

        /// <summary>Calls WindowTransitionCompleted on the window that raised the event (so clones call their own).</summary>
        private static void CallOwnHandler(UIWindow window, VisualState state)
        {
            if (window == null)
            {
                return;
            }
            MethodInfo handler = FindOwnHandler(window.GetType());
            if (handler == null)
            {
                return;
            }
            try
            {
                handler.Invoke(window, new object[] { window, state });
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }
}
