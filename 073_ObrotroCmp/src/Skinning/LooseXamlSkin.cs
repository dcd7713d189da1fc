/*
 * A skin whose resources are loose XAML resource dictionaries, one per source URI, each loaded by
 * assigning its Source.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Obrotro.Cmp.Skinning
{
    public sealed class LooseXamlSkin : Skin
    {
        private readonly List<Uri> xamlSourceUris;

        public LooseXamlSkin(string name, Uri source) : base(name)
        {
            xamlSourceUris = new List<Uri>();
            xamlSourceUris.Add(source);
        }

        public LooseXamlSkin(string name, IList<Uri> sources) : base(name)
        {
            // Copies the list, so later changes to the caller's list do not affect this skin.
            xamlSourceUris = new List<Uri>(sources);
        }

        protected override void LoadResources()
        {
            foreach (Uri uri in xamlSourceUris)
            {
                ResourceDictionary rd = new ResourceDictionary();
                try
                {
                    // Setting Source loads the dictionary at once, and any failure propagates out
                    // of Load.
                    rd.Source = uri;
                }
                catch (Exception)
                {
                    throw;
                }
                Resources.Add(rd);
            }
        }
    }
}
