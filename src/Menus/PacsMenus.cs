/*
 * Defines the constant prefix string Pacs for menu naming.
 */
namespace Melteria.Pacs.Web.Menus;

public class PacsMenus
{
    public const string Prefix = "Pacs";
}
