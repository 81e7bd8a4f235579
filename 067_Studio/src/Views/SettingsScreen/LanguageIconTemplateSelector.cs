/*
 * Picks a flag icon template for a language entry, whether the item is a Language value or its
 * display string, and looks the template up from the container's resources.
 */
#nullable disable

using System.Windows;
using System.Windows.Controls;
using VALVINOR.Enums;
using Studio.Settings;
using UI.Styles;

namespace Studio.Views.SettingsScreen
{
  internal sealed class LanguageIconTemplateSelector : DataTemplateSelector
  {
    public override DataTemplate? SelectTemplate ( object item , DependencyObject container )
    {
      Language country;

      if ( item is string s )
      {
        // Display strings are converted back to the enum with EnumHelper before matching.
        country = EnumHelper.ConvertFromDisplayValue<Language> ( s );
      }
      else if ( item is Language c )
      {
        country = c;
      }
      else
      {
        return null;
      }

      // FindResource needs a FrameworkElement, so any other container gets no template.
      if ( container
        is not FrameworkElement visual )
        return null;

      // Only four languages have flags; any other value gives null, meaning no template.
      return country switch
      {
        Language.Brazil => ( DataTemplate ) visual.FindResource ( Icons.BrazilIconTemplate ),
        Language.UnitedKingdom => ( DataTemplate ) visual.FindResource ( Icons.UnitedKingdomIconTemplate ),
        Language.Spain => ( DataTemplate ) visual.FindResource ( Icons.SpainIconTemplate ),
        Language.Russian => ( DataTemplate ) visual.FindResource ( Icons.RussiaIconTemplate ),
        _ => null
      };
    }
  }
}
