/*
 * A TableView subclass that adds no members or behaviour.
 */
using Xamarin.Forms;

namespace ELBEREN.CustomRenderers
{
    public class ExtendedTableView : TableView
    {
    }
}
