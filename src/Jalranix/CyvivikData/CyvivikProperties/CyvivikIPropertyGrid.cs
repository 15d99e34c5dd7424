using System;

namespace Jalranix.CyvivikData.CyvivikProperties
{
    /// <summary>
    /// Implemented by the caller's grid, which the text box + button cell and its editing control
    /// tell of a button click.
    /// </summary>
    public interface CyvivikIPropertyGrid
    {
        void eventTextButtonClicked(object sender, EventArgs e);
    }
}
