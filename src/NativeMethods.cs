/*
 * Declares user32 functions called through platform invoke: SetWindowPos, which the combo box uses
 * to move its drop-down window, and functions that read and extend a window's system menu.
 */
using System;
using System.Runtime.InteropServices;

internal static class NativeMethods
{
    [DllImport("user32.dll", EntryPoint = "SetWindowPos", CharSet = CharSet.Unicode)]
    public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

    /// <summary>
    /// AppendMenuW is bound by its wide-character name, matching the Unicode character set used to
    /// marshal the string argument.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "AppendMenuW", CharSet = CharSet.Unicode)]
    public static extern int AppendMenuW(int hMenu, int uFlags, int IDNewItem, string lpNewItem);

    [DllImport("user32.dll", EntryPoint = "GetMenuItemID", CharSet = CharSet.Unicode)]
    public static extern uint GetMenuItemID(int hMenu, int nPos);

    [DllImport("user32.dll", EntryPoint = "GetMenuItemCount", CharSet = CharSet.Unicode)]
    public static extern int GetMenuItemCount(int hMenu);

    [DllImport("user32.dll", EntryPoint = "GetSystemMenu", CharSet = CharSet.Unicode)]
    public static extern int GetSystemMenu(int hwnd, int bRevert);
}
