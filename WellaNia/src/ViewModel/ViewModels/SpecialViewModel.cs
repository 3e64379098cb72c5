#nullable enable

namespace WellaNia.ViewModel.ViewModels;

/// <summary>
/// View model of the developer mode's special page.
/// </summary>
public class SpecialViewModel
{
}
