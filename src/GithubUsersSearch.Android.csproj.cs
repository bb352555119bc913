using static Xamarin.Forms.Binding;

namespace SmartAccount
{
}
