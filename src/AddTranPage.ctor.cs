/*
 * Sets up a page whose layout comes from compiled XAML, and builds two list-cell templates in
 * code. Both templates bind a label to an item's Name. One also adds a red group span whose text
 * comes from a converter found by key through FindResource.
 */
using System;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Essentials;
using SmartAccount.CustomControls;
using SmartAccount.Models;
using Xamarin.Forms.Xaml;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddTranPage : ContentPage
    {
        public AddTranPage()
        {
            // This loads the XAML layout and its resources, so it must run before any resource
            // lookup.
            InitializeComponent();
        }

        // Cell showing a user's name followed by the name of their group in red.
        private DataTemplate CreateUserWithGroupTemplate()
        {
            // The factory lambda runs once for each cell created, so every cell gets its own spans
            // and label.
            return new DataTemplate(() =>
            {
                var nameSpan = new Span();
                nameSpan.SetBinding(Span.TextProperty, "Name");

                var groupSpan = new Span { TextColor = Color.Red };
                // If "GroupName" is missing or is not an IValueConverter, the converter is null
                // and the raw UserGroupId is shown.
                groupSpan.SetBinding(Span.TextProperty, new Binding("UserGroupId", converter: FindResource("GroupName") as IValueConverter));

                var formattedText = new FormattedString();
                formattedText.Spans.Add(nameSpan);
                formattedText.Spans.Add(groupSpan);

                var label = new Label
                {
                    TextColor = Color.Black,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Padding = new Thickness(10, 0, 10, 0),
                    FormattedText = formattedText
                };

                return new ViewCell { View = label };
            });
        }

        // Cell showing a bold, centred name.
        private DataTemplate CreateNameTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black
                };
                label.SetBinding(Label.TextProperty, "Name");

                return new ViewCell { View = label };
            });
        }

        /// <summary>
        /// Page resources are checked first, so a page key shadows an application key with the same
        /// name. The method returns null when neither has the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
