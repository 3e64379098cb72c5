/*
 * Adds an attached bool property to a ComboBox that chooses which of two SelectionChanged handlers
 * pushes the selected item back to its SelectedItem binding source through an explicit
 * UpdateSource call. The confirming handler asks with a warning dialog before pushing whenever a
 * previous item is being replaced. If the user refuses, it restores the control from the source
 * instead. Both handlers share the ComboBox Tag as a bool guard, so selection changes caused by
 * that restore are ignored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PritaNix.Controls.Dialogs.AbMessageBox;
using PritaNix.Controls.Dialogs.AbMessageBox.Enums;

#nullable enable

namespace WellaNia.View.Behavior;

public static class CancellableSelectionBehavior
{
    public static readonly DependencyProperty ConfirmationValueBindingProperty =
        DependencyProperty.RegisterAttached("ConfirmationValueBinding", typeof(bool?),
                                            typeof(CancellableSelectionBehavior),
                                            new PropertyMetadata(OnConfirmationValueBindingChanged));

    public static bool GetConfirmationValueBinding(DependencyObject depObj)
    {
        return (bool)depObj.GetValue(ConfirmationValueBindingProperty);
    }

    public static void SetConfirmationValueBinding(DependencyObject depObj, bool value)
    {
        depObj.SetValue(ConfirmationValueBindingProperty, value);
    }

    private static void OnConfirmationValueBindingChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
    {
        if (depObj is ComboBox comboBox)
        {
            if ((bool)e.NewValue)
            {
                // Both handlers unbox Tag as bool, so it must hold a bool before the first
                // SelectionChanged arrives.
                comboBox.Tag = false;
                // Removing before adding keeps at most one subscription, even when the property is
                // set to true repeatedly; removing a handler that was never added does nothing.
                comboBox.SelectionChanged -= ComboBox_SelectionChangedWithConfirmation;
                comboBox.SelectionChanged += ComboBox_SelectionChangedWithConfirmation;
                //remove selection without confirmation
                comboBox.SelectionChanged -= ComboBox_SelectionChangedWithoutConfirmation;
            }
            else
            {
                comboBox.Tag = false;
                comboBox.SelectionChanged -= ComboBox_SelectionChangedWithoutConfirmation;
                comboBox.SelectionChanged += ComboBox_SelectionChangedWithoutConfirmation;
                //remove selection with confirmation
                comboBox.SelectionChanged -= ComboBox_SelectionChangedWithConfirmation;
            }
        }
    }

    private static void ComboBox_SelectionChangedWithoutConfirmation(object sender, SelectionChangedEventArgs e)
    {
        // While Tag is true the change comes from a restore and must not be written back to the
        // source.
        if (sender is not ComboBox comboBox || (bool)comboBox.Tag)
            return;

        // Null when SelectedItem is not bound, in which case there is nothing to push.
        var bindingExpression = comboBox.GetBindingExpression(Selector.SelectedItemProperty);

        if (bindingExpression != null)
            bindingExpression.UpdateSource();
    }

    private static void ComboBox_SelectionChangedWithConfirmation(object sender, SelectionChangedEventArgs e)
    {
        if (sender is not ComboBox comboBox || (bool)comboBox.Tag)
            return;
        {
            var bindingExpression = comboBox.GetBindingExpression(Selector.SelectedItemProperty);

            if (bindingExpression == null)
                return;
            // Without removed items this is the first selection, so nothing can be lost: it is
            // pushed without asking.
            if (e.RemovedItems.Count == 0)
            {
                bindingExpression.UpdateSource();
                return;
            }
            // FindResource throws if either key is missing from the application resources.
            var stringEditorLabel = Application.Current.FindResource("WellaNia.PossibleDataLoss") as string;
            var editorSelectionString =
                Application.Current.FindResource("WellaNia.PossibleDataLossLanguageChange") as string;
            // Only Yes commits the new item; No or closing the dialog takes the restore branch.
            if (AbMessageBox.ShowDialog(editorSelectionString, stringEditorLabel,
                    MessageBoxButton.YesNo, AbMessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                bindingExpression.UpdateSource();
            }
            else
            {
                // Tag is true only around UpdateTarget, so the SelectionChanged raised by putting
                // the old item back returns early instead of prompting again; it is reset so the
                // next user choice is handled normally.
                comboBox.Tag = true;
                bindingExpression.UpdateTarget();
                comboBox.Tag = false;
            }
        }
    }
}
