using System.Windows.Controls;

namespace CalsaVel.Vegas.DetailedRender
{
    public partial class DetailedRender : UserControl
    {
    }
}
