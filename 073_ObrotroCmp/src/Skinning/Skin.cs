/*
 * Base class for a named set of WPF resource dictionaries, which subclasses fill in LoadResources.
 * Load merges them into the application's resources, and Unload removes them and forgets them.
 * DiffResources loads two skins, compares their resource keys, unloads both and reports any
 * mismatch.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Obrotro.Cmp.Skinning
{
    public abstract class Skin
    {
        /// <summary>
        /// A shared instance whose LoadResources adds nothing. It uses the private constructor, so
        /// its Name is null.
        /// </summary>
        public static readonly Skin Null = new NullSkin();
        private readonly string skinName;
        private readonly List<ResourceDictionary> resources =
            new List<ResourceDictionary>();

        private Skin()
        {

        }

        protected Skin(string name)
        {
            this.skinName = name;
        }

        #region null skin

        private sealed class NullSkin : Skin
        {
            #region Overrides of Skin

            protected override void LoadResources()
            {
            }

            #endregion
        }

        #endregion

        public string Name
        {
            get { return skinName; }
        }

        protected List<ResourceDictionary> Resources
        {
            get
            {
                return resources;
            }
        }

        protected abstract void LoadResources();

        public void Load()
        {
            // A non-empty list means the skin is already loaded, so calling Load again does not
            // merge dictionaries twice. A skin whose load adds nothing tries again on each call.
            // Requires Application.Current.
            if (Resources.Count != 0)
            {
                return;
            }
            
            LoadResources();

            foreach (ResourceDictionary rd in Resources)
            {
                Application.Current.Resources.MergedDictionaries.Add(rd);
            }
        }

        public void Unload()
        {
            foreach (ResourceDictionary rd in Resources)
            {
                Application.Current.Resources.MergedDictionaries.Remove(rd);
            }
            Resources.Clear();
        }

        public void DiffResources(Skin skin)
        {
            if (skin == null)
            {
                throw new ArgumentNullException("skin");
            }

            // Both skins are unloaded at the end, even if they were loaded before this call.
            Load();
            skin.Load();

            HashSet<string> sourceSet = new HashSet<string>();
            foreach (ResourceDictionary res in Resources)
            {
                BuildResourceMap(res, sourceSet);
            }

            HashSet<string> targetSet = new HashSet<string>();
            foreach (ResourceDictionary res in skin.Resources)
            {
                BuildResourceMap(res, targetSet);
            }

            // Loops over a copy because sourceSet changes inside the loop. For example, source
            // keys {A, B} and target keys {B, C} leave {A} and {C}, which are thrown.
            HashSet<string> sourceCopy = new HashSet<string>(sourceSet);
            foreach (string key in sourceCopy)
            {
                if (targetSet.Remove(key))
                {
                    sourceSet.Remove(key);
                }
            }

            Unload();
            skin.Unload();
            if (targetSet.Count > 0 || sourceSet.Count > 0)
            {
                throw new ResourceDifferenceException(sourceSet, targetSet);
            }
        }

        public static void BuildResourceMap(ResourceDictionary res, HashSet<string> target)
        {
            // Keys are compared as strings from ToString, so different keys with the same text
            // count as one.
            foreach (object key in res.Keys)
            {
                target.Add(key.ToString());
            }
        }
    }
}
