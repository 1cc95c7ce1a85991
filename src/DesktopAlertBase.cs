/*
 * Shows a borderless, topmost, semi-transparent alert window in the lower-right corner of the work
 * area, and hides it with opacity animations. BeginAlert makes the window visible, positions it
 * and fades it from 0 to 0.8 over 1.5 seconds. EndAlert either starts a DispatcherTimer whose tick
 * calls FadeOut, or calls FadeOut at once. FadeOut stops that timer and fades the window to 0, and
 * the animation's completion calls CloseWindow, which hides the window and clears the open flag.
 * That flag stops BeginAlert from restarting a showing alert and makes EndAlert do nothing on a
 * hidden one.
 */
namespace DesktopAlert
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    /// <summary>
    /// Desktopアラートのベース
    /// </summary>
    public abstract class DesktopAlertBase : Window
    {
        /// <summary>
        /// Seconds the timer waits before FadeOut unless SetFadeoutDelay changes it.
        /// </summary>
        private const int DEFAULT_FADEOUT_DELAY = 10;
        
        // FadeIn/OutのアニメーションClass
        private DoubleAnimation _fadeInAnimation;
        private DoubleAnimation _fadeOutAnimation;

        // フェードアウトを遅延させるタイマInstance
        private DispatcherTimer _fadeoutDelayTimer;
        /// <summary>
        /// Kept in a field so RemoveDelayTimer can detach the same delegate the constructor
        /// attached to Tick.
        /// </summary>
        private EventHandler FadeoutDelayHandler;

        /// <summary>
        /// OverrideするとUserControl側でDefaultのStyleを当てられるっぽい。
        /// </summary>
        static DesktopAlertBase()
        {
            // Makes WPF look up the default style keyed by this type instead of by Window, which
            // is where a template with PART_CloseButton would come from.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DesktopAlertBase), new FrameworkPropertyMetadata(typeof(DesktopAlertBase)));
        }

        private bool _isOpen = false;
        private bool _isFadeoutDelayEnabled = true;

        public DesktopAlertBase()
        {
            // Starts hidden with the flag false, so the first BeginAlert passes its check.
            this.Visibility = Visibility.Hidden;
            _isOpen = false;

            ShowInTaskbar = false;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            Topmost = true;
            // WPF allows a transparent window only when WindowStyle is None, as set above.
            AllowsTransparency = true;
            Opacity = 0.8;
            BorderThickness = new Thickness(1);
            BorderBrush = Brushes.Black;
            Background = Brushes.White;

            // 右下、ごみばこの上に表示されるように計算
            Rect workingArea = SystemParameters.WorkArea;
            // For example, a work area ending at 1920 with Width 300 and a 1-pixel border gives
            // Left 1619.
            Left = workingArea.Right - Width - BorderThickness.Right;
            Top = workingArea.Bottom - Height - BorderThickness.Bottom;

            _fadeInAnimation = new DoubleAnimation();
            _fadeInAnimation.From = 0.0;
            _fadeInAnimation.To = 0.8;
            _fadeInAnimation.Duration = new Duration(TimeSpan.Parse("0:0:1.5"));

            _fadeOutAnimation = new DoubleAnimation();
            // No From is set, so the fade starts from the current opacity, even partway through a
            // fade-in.
            _fadeOutAnimation.To = 0;
            _fadeOutAnimation.Duration = new Duration(TimeSpan.Parse("0:0:1.5"));
            // Attached once here, so repeated fade-outs do not pile up handlers.
            _fadeOutAnimation.Completed += (sender, e) => { CloseWindow(); };


            FadeoutDelayHandler = (obj, ea) => { FadeOut(); };
            _fadeoutDelayTimer = new DispatcherTimer();
            // With the default, the alert stays 10 seconds after EndAlert before fading.
            _fadeoutDelayTimer.Interval = new TimeSpan(0, 0, DEFAULT_FADEOUT_DELAY);
            _fadeoutDelayTimer.Tick += FadeoutDelayHandler;   // イベント登録
        }

        /// <summary>
        /// Fadeout遅延の有無。
        /// </summary>
        public bool IsFadeoutDelayEnabled { get { return _isFadeoutDelayEnabled; } set { _isFadeoutDelayEnabled = value; } }
        public bool IsOpen { get { return _isOpen; } }

        /// <summary>
        /// アラートを表示させる
        /// </summary>
        public void BeginAlert()
        {
            // Stops any pending delayed fade-out so it cannot fire after this showing starts,
            // also when EndAlert left the alert open while the delay runs.
            if (_fadeoutDelayTimer != null)
                _fadeoutDelayTimer.Stop();

            // A second call while open only stops the delay timer and leaves the fade-in and
            // position as they are.
            if (!_isOpen)
            {
                this.Visibility = Visibility.Visible;
                _isOpen = true;

                // 右下、ごみばこの上に表示されるように計算
                Rect workingArea = SystemParameters.WorkArea;
                // Worked out again on each showing, so the position uses the work area as it is at
                // that moment.
                Left = workingArea.Right - Width - BorderThickness.Right;
                Top = workingArea.Bottom - Height - BorderThickness.Bottom;

                // Fadein
                this.BeginAnimation(Window.OpacityProperty, _fadeInAnimation);
            }
        }


        /// <summary>
        /// Desktopアラートを消す
        /// </summary>
        public void EndAlert()
        {
            if (_isOpen)
            {
                if (IsFadeoutDelayEnabled)
                {
                    // The window stays visible and IsOpen stays true until the tick calls FadeOut.
                    _fadeoutDelayTimer.Start();
                }
                else
                {
                    FadeOut();
                }
            }
        }

        /// <summary>
        /// Fadeout遅延タイマを削除する。
        /// 明示的に削除しないと、削除されるまで永続的に残る。
        /// </summary>
        public void RemoveDelayTimer()
        {
            if (_fadeoutDelayTimer != null)
            {
                // After this, a tick no longer calls FadeOut, so with the delay enabled EndAlert
                // does not lead to a fade-out.
                _fadeoutDelayTimer.Tick -= FadeoutDelayHandler;
                _fadeoutDelayTimer.Stop();
            }
        }

        /// <summary>
        /// Fadeoutまでの遅延時間（秒）を設定する。
        /// </summary>
        /// <param name="delaySec"></param>
        public void SetFadeoutDelay(int delaySec)
        {
            // Zero or negative values are ignored and the previous interval is kept.
            if (delaySec > 0)
            {
                _fadeoutDelayTimer.Interval = new TimeSpan(0, 0, delaySec);
            }
        }

        public override void OnApplyTemplate()
        {
            // FindName gives null if the template has no such part or it is not a ButtonBase; then
            // no click handler is attached.
            ButtonBase closeButton = this.Template.FindName("PART_CloseButton", this) as ButtonBase;
            if (closeButton != null)
                closeButton.Click += new RoutedEventHandler(closeButton_Click);
        }

        public void CloseWindow()
        {
            // Hides the window instead of closing it, so BeginAlert can show the same instance
            // again.
            this.Visibility = Visibility.Hidden;
            _fadeoutDelayTimer.Stop();
            _isOpen = false;
        }

        /// <summary>
        /// 最後にViewを閉じる
        /// </summary>
        public void FadeoutCloseWindow()
        {
            this.Visibility = Visibility.Hidden;
            _fadeoutDelayTimer.Stop();
            _isOpen = false;
        }

        public void closeButton_Click(object sender, RoutedEventArgs e)
        {
            FadeOut();
        }

        /// <summary>
        /// Fadeoutアニメーション
        /// </summary>
        public void FadeOut()
        {
            _fadeoutDelayTimer.Stop();
            // SnapshotAndReplace stops a running fade-in and starts the fade-out from the opacity
            // it had reached.
            this.BeginAnimation(Window.OpacityProperty, _fadeOutAnimation, HandoffBehavior.SnapshotAndReplace);
        }

        private void DesktopAlertBase_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void _fadeInAnimation_Completed(object sender, EventArgs e)
        {
        }
    }

}
