using System;

namespace WelriZa.Client
{
    /// <summary>
    /// Event handler for dialog that returns a "OK", "Yes" or "Accept" boolean
    /// Event arguments is empty
    /// </summary>

    public delegate void DialogClosedHandler(object sender, EventArgs e);
}
