using static SmartAccount.SplashFragment;

namespace SmartAccount
{
}
