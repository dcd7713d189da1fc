using System;

namespace Obrotro.CloudServices.SetupTools.Setup
{
    /// <summary>
    /// Handler for the authorization token received event.
    /// </summary>
    public delegate void TokenReceivedEventHandler(object sender, EventArgs e);
}
