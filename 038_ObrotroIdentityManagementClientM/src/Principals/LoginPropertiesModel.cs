/*
 * Login properties of an alias: a password string and its algorithm name.
 */
namespace Obrotro.IdentityManagement.Client.Models.Principals
{
    public sealed class LoginPropertiesModel
    {
        public string password_algorithm { get; set; }

        public string password { get; set; }
    }



}
