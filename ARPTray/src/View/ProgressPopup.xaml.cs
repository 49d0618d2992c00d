/*
 * A translucent overlay window that takes its owner's bounds and fades in and out by animating
 * Opacity. Show copies the owner's bounds and subscribes to the popup's own moves and to the
 * owner's visibility changes, and Hide removes those subscriptions. The Hidden flag and
 * OnVisibilityChanged keep the window hidden until Show runs. ShowAnimated and HideAnimated wrap
 * Show and Hide with the two animations, and a fade-out requested during a fade-in waits for the
 * fade-in to finish.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;

namespace ARPTray.View
{
    public partial class ProgressPopup : Window
    {
        /// <summary>
        /// Opacity runs between 0.02 and 0.82 over 300 milliseconds in both directions.
        /// </summary>
        private static double StartOpacity = 0.02;
        private static double EndOpacity = 0.82;
        private static int AnimationDuration = 300;

        /// <summary>
        /// These flags record whether the handlers are attached, so the bind and unbind helpers
        /// never add or remove a handler twice.
        /// </summary>
        private bool BoundOwnerPosition;
        private bool BoundOwnerVisibility;
        /// <summary>
        /// This flag starts true, and while it is set OnVisibilityChanged undoes any change that
        /// makes the window visible.
        /// </summary>
        private bool Hidden = true;

        private bool _showInProgress;
        private DoubleAnimation _showAnimation;
        private DoubleAnimation _hideAnimation;

        public ProgressPopup()
        {
            InitializeComponent();
            Opacity = StartOpacity;
            Closing += OnClosing;
            IsVisibleChanged += OnVisibilityChanged;

            _showAnimation = new DoubleAnimation(StartOpacity, EndOpacity, TimeSpan.FromMilliseconds(AnimationDuration));
            // An acceleration ratio of 1 makes the fade-in start slowly and speed up, while the
            // fade-out below slows down toward its end.
            _showAnimation.AccelerationRatio = 1;
            _showAnimation.Completed += OnShowAnimationFinished;

            _hideAnimation = new DoubleAnimation(EndOpacity, StartOpacity, TimeSpan.FromMilliseconds(AnimationDuration));
            _hideAnimation.DecelerationRatio = 1;
            _hideAnimation.Completed += OnHideAnimationFinished;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Closing is always cancelled, so the window object survives. Hiding the owner instead
            // fires its visibility change, which copies the owner's visibility here through
            // UpdateVisibility when bound.
            e.Cancel = true;
            // Notify owner that it should restore state.
            if (Owner == null)
            {
                return;
            }
            Owner.Hide();
        }

        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Hidden && Visibility == Visibility.Visible)
            {
                base.Hide();
            }
        }

        private void OnShowAnimationFinished(object s, EventArgs e)
        {
            Opacity = EndOpacity;
            _showInProgress = false;
        }

        private void OnHideAnimationFinished(object s, EventArgs e)
        {
            Hide();
        }

        private void CenterWindow()
        {
            if (Owner == null)
            {
                return;
            }

            // This matches the owner's position and size exactly rather than centring within it.
            Left = Owner.Left;
            Top = Owner.Top;
            Width = Owner.Width;
            Height = Owner.Height;
        }

        #region Bind/unbind from owner changes

        private void BindToOwnerPosition()
        {
            if (BoundOwnerPosition)
            {
                return;
            }
            BoundOwnerPosition = true;
            LocationChanged += ProgressPopup_LocationChanged;
        }

        private void UnBindFromOwnerPosition()
        {
            if (!BoundOwnerPosition)
            {
                return;
            }
            LocationChanged -= ProgressPopup_LocationChanged;
            BoundOwnerPosition = false;
        }

        private void BindToOwnerVisibility()
        {
            if (Owner != null && !BoundOwnerVisibility)
            {
                BoundOwnerVisibility = true;
                Owner.IsVisibleChanged += Owner_IsVisibleChanged;
            }
        }

        private void UnBindFromOwnerVisibility()
        {
            if (Owner != null && BoundOwnerVisibility)
            {
                Owner.IsVisibleChanged -= Owner_IsVisibleChanged;
                BoundOwnerVisibility = false;
            }
        }

        #endregion // Bind/unbind from owner changes

        #region Owner changes callbacks

        private void Owner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Our owner changes its visibility. We should update ourselves too.
            UpdateVisibility();
        }

        private void ProgressPopup_LocationChanged(object sender, EventArgs e)
        {
            if (Owner == null)
            {
                return;
            }
            // The popup drives the owner, so moving the popup moves the owner to the same place.
            Owner.Left = Left;
            Owner.Top = Top;
        }

        #endregion // Owner changes callbacks

        #region Public members

        public void UpdateVisibility()
        {
            if (Owner == null)
            {
                return;
            }

            Visibility = Owner.Visibility;
        }

        public void ShowAnimated()
        {
            _showInProgress = true;
            BeginAnimation(OpacityProperty, _showAnimation);
            // _showInProgress is set first so that a HideAnimated call made before the fade-in
            // ends waits for it.
            Show();
        }

        public void HideAnimated()
        {
            if (_showInProgress)
            {
                _showAnimation.Completed += HideAnimatedOnShowCompleted;
            }
            else
            {
                DoHideAnimated();
            }
        }

        private void DoHideAnimated()
        {
            // Both this handler and OnHideAnimationFinished call Hide, and the flag checks in the
            // unbind helpers stop the second call from detaching anything twice.
            _hideAnimation.Completed += HideOnAnimationCompleted;
            BeginAnimation(OpacityProperty, _hideAnimation);
        }

        /// <summary>
        /// The new keyword only hides Window.Show, so a call through a Window reference skips the
        /// flag, the bounds copy and the subscriptions.
        /// </summary>
        public new void Show()
        {
            Hidden = false;
            CenterWindow();
            base.Show();
            BindToOwnerPosition();
            BindToOwnerVisibility();
        }

        /// <summary>
        /// As with Show, a call through a Window reference bypasses the flag and the unbinding.
        /// </summary>
        public new void Hide()
        {
            Hidden = true;
            UnBindFromOwnerPosition();
            UnBindFromOwnerVisibility();
            base.Hide();
        }

        #endregion // Public members

        #region Animation callbacks

        private void HideAnimatedOnShowCompleted(object sender, EventArgs e)
        {
            ((AnimationClock)sender).Completed -= HideAnimatedOnShowCompleted;
            DoHideAnimated();
        }

        private void HideOnAnimationCompleted(object sender, EventArgs e)
        {
            ((AnimationClock)sender).Completed -= HideOnAnimationCompleted;
            Hide();
        }

        #endregion //  Animation callbacks
    }
}
