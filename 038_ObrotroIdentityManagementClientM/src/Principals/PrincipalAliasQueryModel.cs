/*
 * A type and alias pair used to look up a principal; ToString uses the same format as
 * PrincipalAliasModel.
 */
using System;

namespace Obrotro.IdentityManagement.Client.Models.Principals
{
    public sealed class PrincipalAliasQueryModel
    {

        public string Type { get; set; }



        public string Alias { get; set; }



        public override string ToString()
        {
            return $"type={Type} alias={Alias}";
        }
    }
}
