/*
 * Menu entry ids; each alias such as TransCls, Region or Info shares the value of the member just
 * before it.
 */
namespace SmartAccount.Models
{
    public enum MenuItemType
    {
        Browse,
        About,
        Sales,
        TransCls = Sales,
        User,
        AccountCls = User,
        UserInovice,
        Region = UserInovice,
        CurrencyExchange,
        Currency = CurrencyExchange,
        info,
        Info = info,
        Report,
        Help,
        Setting,
        SalesInvoice,
        Makeup,
        Log,
        Logo,
        lang,
        Share
    }
}
