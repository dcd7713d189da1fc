/*
 * Builds the farm's server table. XenAppFarm_ServerList runs XenApp SDK commands through the
 * default runspace to get the farm name and the servers, and wraps each server in a VSERVER. Each
 * VSERVER builds its own one-row WPF Grid with a checkbox, the server name and its comma-joined IP
 * addresses, ready to be placed in a list in the UI. Errors are shown in a message box, and the
 * servers gathered before the error are kept.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Obrotro.XenApp.Sdk;

using System.Management.Automation;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.PublishFromAppv
{
    public class VSERVER
    {
        public string MyName;
        public Obrotro.XenApp.Commands.XAServer xaserver;

        public CheckBox MyCheck;
        public TextBlock MyTextBlockName;
        public TextBlock MyTextBlockIPs;
        public Grid MyGrid;

        public VSERVER(Obrotro.XenApp.Commands.XAServer server)
        {
            MyName = server.ServerName;
            xaserver = server;

            // Three columns: 24 for the checkbox, 200 for the name, and the rest for the IP
            // addresses.
            MyGrid = new Grid();
            MyGrid.Margin = new Thickness(2, 5, 5, 2);

            // create grid columns
            ColumnDefinition gridcol1 = new ColumnDefinition();
            gridcol1.Width = new GridLength(24);
            MyGrid.ColumnDefinitions.Add(gridcol1);

            ColumnDefinition gridcol2 = new ColumnDefinition();
            gridcol2.Width = new GridLength(200);
            MyGrid.ColumnDefinitions.Add(gridcol2);

            ColumnDefinition gridcol3 = new ColumnDefinition();
            MyGrid.ColumnDefinitions.Add(gridcol3);


            RowDefinition gridRow1 = new RowDefinition();
            gridRow1.Height = new GridLength(18);
            MyGrid.RowDefinitions.Add(gridRow1);

            // create checkbox
            MyCheck = new CheckBox();
            // Starts checked, so every server is selected until the user unticks it.
            MyCheck.IsChecked = true;
            Grid.SetRow(MyCheck, 0);
            Grid.SetColumn(MyCheck, 0);
            MyGrid.Children.Add(MyCheck);


            // create textblock
            MyTextBlockName = new TextBlock();
            MyTextBlockName.Text = MyName;
            Grid.SetRow(MyTextBlockName, 0);
            Grid.SetColumn(MyTextBlockName, 1);
            MyGrid.Children.Add(MyTextBlockName);

            MyTextBlockIPs = new TextBlock();
            MyTextBlockIPs.Text = "";
            foreach (string ip in server.IPAddresses)
            {
                if (MyTextBlockIPs.Text.Length > 0) { MyTextBlockIPs.Text += ", "; }
                MyTextBlockIPs.Text += ip;
            }
            Grid.SetRow(MyTextBlockIPs, 0);
            Grid.SetColumn(MyTextBlockIPs, 2);
            MyGrid.Children.Add(MyTextBlockIPs);

        }
    }

    /// <summary>
    /// Table to be populated by Servers in Farm when it first loads
    /// </summary>
    class XenAppFarm_ServerList
    {
        public string MyFarmName;
        public List<VSERVER> MyServerList = new List<VSERVER>();

        /// <summary>
        /// Function to gather servers in a farm when the farm first loads to populate the table
        /// </summary>
        public XenAppFarm_ServerList()
        {
            try
            {
                Sdk.GetXAFarm getfarm = new Sdk.GetXAFarm();

                foreach (XAFarm job in ObrotroRunspaceFactory.DefaultRunspace.ExecuteCommand<XAFarm>(getfarm))
                {
                    // If several farm objects are returned, the last one's name is kept.
                    MyFarmName = job.FarmName;
                }


                Sdk.GetXAServerByName getserverbyname = new Sdk.GetXAServerByName();

                VSERVER oneserver;
                // Each XAServer the command yields becomes one VSERVER row, in the order returned.
                foreach (XAServer oneJob in ObrotroRunspaceFactory.DefaultRunspace.ExecuteCommand<XAServer>(getserverbyname))
                {
                    oneserver = new VSERVER(oneJob);
                    MyServerList.Add(oneserver);
                }

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("An error occurred in accessing the farm and server list.  This usually indicates that Obrotro Server SDK is missing from this machine: " + ex.Message, Obrotro.XenApp.PublishFromAppv.Properties.Resources.ProductName + ": Error accessing Farm and Server List");
            }
        }
    }
}
