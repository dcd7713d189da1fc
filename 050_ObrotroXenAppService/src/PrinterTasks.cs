/*
 * Request and reply records for printer tasks: updating print servers, reading printer drivers and
 * auto-replicated drivers, adding auto-replicated drivers, and replicating drivers between
 * servers. Each class extends TaskParams or TaskResults, and the update request also carries an
 * ObrotroCredential.
 */
using Obrotro.XenApp.Commands;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Service
{
    [DataContract]
    public class UpdatePrintServerParams : TaskParams
    {

        /** string[] */

        [DataMember]
        public string[] ServerName { get; set; }

        /** ObrotroCredential: the account that reads the print servers (Update-XAPrinter's ByAccount set) */

        [DataMember]
        public ObrotroCredential Credential { get; set; }

    }

    /// <summary>
    /// Drivers can be selected by name, by server name or by XAPrinterDriver objects, and all three
    /// are arrays.
    /// </summary>
    [DataContract]
    public class GetPrinterDriverParams : TaskParams
    {

        /** string[] */

        [DataMember]
        public string[] DriverName { get; set; }

        /** string[] */

        [DataMember]
        public string[] ServerName { get; set; }

        /** XAPrinterDriver[] */

        [DataMember]
        public XAPrinterDriver[] InputDriver { get; set; }

    }

    [DataContract]
    public class GetPrinterDriverResults : TaskResults
    {

        /** XAPrinterDriver[] */

        [DataMember]
        public XAPrinterDriver[] Drivers { get; set; }

    }


    /// <summary>
    /// Unlike GetPrinterDriverParams, ServerName here is a single string, not an array.
    /// </summary>
    [DataContract]
    public class GetAutoReplicatedPrinterDriverParams : TaskParams
    {

        /** string[] */

        [DataMember]
        public string[] DriverName { get; set; }

        /** string */

        [DataMember]
        public string ServerName { get; set; }

        /** XAAutoReplicatedPrinterDriver[] */

        [DataMember]
        public XAAutoReplicatedPrinterDriver[] InputObject { get; set; }

    }

    /// <summary>
    /// Both driver result classes name their array Drivers, but the element types differ.
    /// </summary>
    [DataContract]
    public class GetAutoReplicatedPrinterDriverResults : TaskResults
    {

        /** XAAutoReplicatedPrinterDriver[] */

        [DataMember]
        public XAAutoReplicatedPrinterDriver[] Drivers { get; set; }

    }

    /// <summary>
    /// Driver is an array despite its singular name, so one request can carry several drivers.
    /// </summary>
    [DataContract]
    public class NewAutoReplicatedPrinterDriverParams : TaskParams
    {

        /** XAAutoReplicatedPrinterDriver[] */

        [DataMember]
        public XAAutoReplicatedPrinterDriver[] Driver { get; set; }

    }

    /// <summary>
    /// Pairs one SourceServerName with a TargetServerName array and a Driver array; Overwrite is
    /// false unless set.
    /// </summary>
    [DataContract]
    public class ReplicatePrinterDriverParams : TaskParams
    {

        /** string[] */

        [DataMember]
        public string[] Driver { get; set; }

        /** string */

        [DataMember]
        public string SourceServerName { get; set; }

        /** string[] */

        [DataMember]
        public string[] TargetServerName { get; set; }

        /** bool */

        [DataMember]
        public bool Overwrite { get; set; }

    }

}
