using System;
using System.Collections.Generic;
using Obrotro.GroupPolicy.DataModel;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    /// <summary>Saves the scope a view edits, after each change made through the policy details.</summary>
    public interface IScopeSave
    {
        void Save();
    }

    /// <summary>Tells the policy details views that the policies they show were changed elsewhere.</summary>
    public interface IPolicyDetailsRefresh
    {
        event EventHandler Refresh;
    }

    /// <summary>A refresh source that never raises Refresh, for views whose policy only they change.</summary>
    public sealed class NullPolicyDetailsRefresh : IPolicyDetailsRefresh
    {
        public event EventHandler Refresh
        {
            add { }
            remove { }
        }
    }

    /// <summary>What the policy editor is opened for.</summary>
    public enum PolicyEditorMode
    {
        NewPolicy,
        NewPolicyFromTemplate,
        EditPolicy,
        NewTemplateFromTemplate,
        EditTemplate
    }

    /// <summary>The kind of an entry of the category lists.</summary>
    public enum CategoryType
    {
        /// <summary>Everything.</summary>
        All,
        /// <summary>Only what is configured.</summary>
        Configured,
        /// <summary>One category of settings, or one kind of filter.</summary>
        Category,
        /// <summary>A line between groups of entries.</summary>
        Separator
    }

    /// <summary>A category of settings with its sub-categories.</summary>
    public sealed class CategoryTree
    {
        public CategoryTree(string name)
        {
            Name = name;
            Children = new List<CategoryTree>();
        }

        public string Name { get; }

        public IList<CategoryTree> Children { get; }
    }

    /// <summary>The choices of the template comparison: which templates and policies, and whether defaults show.</summary>
    public sealed class CompareChooseSetup
    {
        public bool ShowDefaults { get; set; }

        public IList<FilterSetBase> FilterSets { get; set; }
    }

    /// <summary>A modeling report kept in the list: its name, the user and computer it was run for, and its results.</summary>
    public sealed class ModelingListModel
    {
        public ModelingListModel(string name, string user, string computer, string htmlUserResults, string htmlComputerResults, DateTime lastRefreshed)
        {
            Name = name;
            User = user;
            Computer = computer;
            HtmlUserResults = htmlUserResults;
            HtmlComputerResults = htmlComputerResults;
            LastRefreshed = lastRefreshed;
        }

        public string Name { get; }

        public string User { get; }

        public string Computer { get; }

        public string HtmlUserResults { get; }

        public string HtmlComputerResults { get; }

        public DateTime LastRefreshed { get; }
    }
}
