using System.Security.Cryptography.X509Certificates;

namespace Obrotro.XenApp.Service
{
}
