/*
 * Lists the three actions a session operation can take: disconnect, log off or send a message. It
 * is visible only inside this assembly.
 */
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Data;

#pragma warning disable 0419,1574,1584,1591

namespace Obrotro.XenApp.Commands
{
    internal enum SessionOperations
    {
        Disconnect,
        Logoff,
        SendMessage
    };
}
