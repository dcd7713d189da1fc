/*
 * Lets a FlowDocument be set or bound on any dependency object through an attached property. When
 * the value changes on a RichTextBox, the callback copies it into the box's Document. The copy
 * runs only in that direction: edits in the box do not update the attached property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Obrotro.Presentation.Controls
{
    public static class RichTextBoxExtensions
    {
        public static readonly DependencyProperty BindableDocumentProperty = DependencyProperty.RegisterAttached
            (
                "BindableDocument", //Name of the attached property
                typeof(FlowDocument), //Type of the property
                typeof(RichTextBoxExtensions), //Type of the owner
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, DocumentChanged)
            );

        /// <summary>
        /// Throws for a null target instead of failing inside GetValue.
        /// </summary>
        public static FlowDocument GetBindableDocument(DependencyObject dependencyObject)
        {
            if (dependencyObject == null)
                throw new ArgumentNullException("dependencyObject");

            return (FlowDocument)dependencyObject.GetValue(BindableDocumentProperty);
        }

        public static void SetBindableDocument(DependencyObject dependencyObject, FlowDocument value)
        {
            if (dependencyObject == null)
                throw new ArgumentNullException("dependencyObject");

            dependencyObject.SetValue(BindableDocumentProperty, value);
        }

        private static void DocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var richTextBox = d as RichTextBox;
            // On any other element the value is stored but has no effect.
            if (richTextBox == null)
                return;

            // A null or non-FlowDocument value gives the box a new empty document instead of
            // leaving the old one in place.
            richTextBox.Document = e.NewValue as FlowDocument ?? new FlowDocument();
        }
    }
}
