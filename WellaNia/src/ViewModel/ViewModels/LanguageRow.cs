/*
 * One translation entry holding a key, source text, target text and owning project, where each
 * setter raises PropertyChanged so bound grids refresh. Rows compare equal by key and,
 * conditionally, by project.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

#nullable enable

namespace WellaNia.ViewModel.ViewModels;

public class LanguageRow : INotifyPropertyChanged, IEquatable<LanguageRow>
{
    public String Key
    {
        get => _key;
        set
        {
            _key = value;
            OnPropertyChanged(nameof(Key));
        }
    }

    public String? Source
    {
        get => _source;
        set
        {
            _source = value;
            OnPropertyChanged(nameof(Source));
        }
    }

    public String? Target
    {
        get => _target;
        set
        {
            _target = value;
            OnPropertyChanged(nameof(Target));
        }
    }

    public String? Project
    {
        get => _project;
        set
        {
            _project = value;
            OnPropertyChanged(nameof(Project));
        }
    }
    private string _key;
    private string? _source;
    private string? _target;
    private string? _project;

    public LanguageRow()
    {
    }

    /// <summary>
    /// Assigns fields directly, so no PropertyChanged is raised and Project stays null until set;
    /// the parameterless constructor leaves the key null.
    /// </summary>
    public LanguageRow(string key, string? source, string? target)
    {
        _key = key;
        _source = source;
        _target = target;
    }
    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public bool Equals(LanguageRow? other)
    {
        // The project is compared only when the other row has one, so a row with Project "App"
        // equals a same-key row with a null Project, but not the reverse.
        return other != null && other.Key.Equals(Key) && (other.Project==null || other.Project.Equals(Project));
    }
}
