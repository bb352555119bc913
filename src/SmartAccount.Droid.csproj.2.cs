
namespace SmartAccount
{
}
