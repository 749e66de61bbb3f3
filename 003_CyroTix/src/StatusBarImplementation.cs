/*
 * Dependency-service implementation of IStatusBar for Android. HideStatusBar records the window
 * flags without Fullscreen, then switches the current activity's window to fullscreen, and
 * ShowStatusBar writes those recorded flags back.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;

using Xamarin.Forms;
using CyroTix.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(StatusBarImplementation))]
public class StatusBarImplementation : CyroTix.IStatusBar
{
    /// <summary>
    /// Defaults to no flags, so calling ShowStatusBar before any HideStatusBar clears all window
    /// flags.
    /// </summary>
    WindowManagerFlags _originalFlags;

    public StatusBarImplementation()
    {

    }

    public void HideStatusBar()
    {
        // Forms.Context must be the current Activity; any other context makes this cast throw.
        var activity = (Android.App.Activity)Xamarin.Forms.Forms.Context;

        var window = activity.Window;
        WindowManagerLayoutParams attrs = window.Attributes;
        // Saved without fullscreen so ShowStatusBar can put the window flags back, even when
        // HideStatusBar is called twice.
        _originalFlags = attrs.Flags & ~WindowManagerFlags.Fullscreen;
        attrs.Flags |= WindowManagerFlags.Fullscreen;
        window.Attributes = attrs;

        // ForceNotFullscreen would override Fullscreen, so it is cleared.
        window.ClearFlags(WindowManagerFlags.ForceNotFullscreen);
        window.AddFlags(WindowManagerFlags.Fullscreen);
        Android.Views.View decorView = window.DecorView;
        int uiOptions = (int)(SystemUiFlags.LayoutStable
        | SystemUiFlags.LayoutHideNavigation
        | SystemUiFlags.LayoutFullscreen
        | SystemUiFlags.HideNavigation
        | SystemUiFlags.Fullscreen
        | SystemUiFlags.Immersive);
        decorView.SystemUiVisibility = (StatusBarVisibility)uiOptions;
        // This assignment replaces the combined options set just above, so LowProfile alone stays
        // in effect.
        window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LowProfile;
    }

    public void ShowStatusBar()
    {
        var activity = (Android.App.Activity)Xamarin.Forms.Forms.Context;

        WindowManagerLayoutParams attrs = activity.Window.Attributes;
        attrs.Flags = _originalFlags;
        activity.Window.Attributes = attrs;
    }
}
