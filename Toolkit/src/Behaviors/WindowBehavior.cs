/*
 * Applies the IsAeroBorderEnabled attached property to a window's DWM frame: true asks DWM for
 * one-pixel margins, false for zero margins. The change handler applies at once when the window
 * already has an HWND. Otherwise it defers to SourceInitialized with a handler that removes itself
 * after one run.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Pritebex.Toolkit.Behaviors
{
    /// <summary>
    /// IsAeroBorderEnabled on a window extends the Aero glass frame one pixel into its client
    /// area, which gives a borderless window the system border and shadow.
    /// </summary>
    public static class WindowBehavior
    {
        public static readonly DependencyProperty IsAeroBorderEnabledProperty =
            DependencyProperty.RegisterAttached("IsAeroBorderEnabled", typeof(bool), typeof(WindowBehavior),
                                                new PropertyMetadata(false, OnIsAeroBorderEnabledChanged));

        public static bool GetIsAeroBorderEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsAeroBorderEnabledProperty);
        }

        public static void SetIsAeroBorderEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsAeroBorderEnabledProperty, value);
        }

        private static void OnIsAeroBorderEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as Window;
            if (window == null)
            {
                return;
            }

            // Before SourceInitialized the helper's handle is IntPtr.Zero, and DWM cannot act
            // without a real window handle.
            var handle = new WindowInteropHelper(window).Handle;
            if (handle != IntPtr.Zero)
            {
                ApplyFrame(window);
            }
            else
            {
                EventHandler sourceInitialized = null;
                sourceInitialized = (s, args) =>
                                        {
                                            // Unsubscribing first keeps the handler to one run.
                                            // Several changes before the HWND exists each queue a
                                            // handler, and all of them apply the value current at
                                            // that time.
                                            window.SourceInitialized -= sourceInitialized;
                                            ApplyFrame(window);
                                        };
                window.SourceInitialized += sourceInitialized;
            }
        }

        private static void ApplyFrame(Window window)
        {
            // Reads the property now instead of taking e.NewValue, so a deferred apply uses the
            // latest setting.
            var width = GetIsAeroBorderEnabled(window) ? 1 : 0;
            var margins = new Margins { Left = width, Right = width, Top = width, Bottom = width };
            // The returned HRESULT is discarded, so a failure goes unreported.
            DwmExtendFrameIntoClientArea(new WindowInteropHelper(window).Handle, ref margins);
        }

        /// <summary>
        /// Field order matches the native MARGINS record: left, right, top, bottom.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Margins
        {
            public int Left;
            public int Right;
            public int Top;
            public int Bottom;
        }

        [DllImport("dwmapi.dll")]
        private static extern int DwmExtendFrameIntoClientArea(IntPtr hwnd, ref Margins margins);
    }
}
