namespace SmartAccount
{
}
