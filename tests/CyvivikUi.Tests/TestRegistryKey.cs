using System;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A registry path of the test's own under HKEY_CURRENT_USER, deleted when disposed.
/// </summary>
public sealed class TestRegistryKey : IDisposable
{
    public readonly string Path = "Software\\CyvivikUiTests\\" + Guid.NewGuid().ToString("N");

    public RegistryKey Open(string subKey)
    {
        return Registry.CurrentUser.OpenSubKey(Path + "\\" + subKey);
    }

    public void Dispose()
    {
        Registry.CurrentUser.DeleteSubKeyTree(Path, false);
    }
}
