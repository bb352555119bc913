/*
 * Two value converters turn an integer id from a binding into display text. Each queries the
 * database through a repository and blocks on the result. Both return null when the cast, the
 * query or reading the first row throws, and neither converts back.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SmartAccount.Behavior
{
    class GetRegion : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Only a boxed int unboxes here; a long, string or null value throws, and the
                // catch returns null.
                int id = (int)value;
                // Result blocks the calling thread until GetItem finishes; GetItem's continuation
                // does not return to the caller's context, because of ConfigureAwait(false).
                return GetItem(id).Result;
            }
            catch
            {
                
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        async Task<string> GetItem(int id)
        {
            var src = await new SARepository<Models.User>(App.Database).Getname(id).ConfigureAwait(false);
            // An empty list makes src[0] throw, which Convert turns into null.
            return src[0].Name;
        }
    }
    class GroupName : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                int id = (int)value;
                // Ids of zero or below give null without any query.
                if(id>0)
                return GetGroupName (id).Result;
                return null;
            }
            catch
            {

                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        async Task<string> GetGroupName(int id)
        {
            var src = await new SARepository<Models.User>(App.Database).GetGroupName(id).ConfigureAwait(false);
            string name = src[0].Name;
            // Example: a group named Sales becomes "(Sales)".
            return "("+name+ ")";
        }
    }
}
