/*
 * TaskParams subclass holding an array of server names.
 */
namespace Obrotro.XenApp.Service
{
    public class GetPrintServerParams : TaskParams
    {
        public string[] ServerName { get; set; }
    }
}
