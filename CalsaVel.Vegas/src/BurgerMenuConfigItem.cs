/*
 * Holds a named on/off option for data binding: setting Checked raises PropertyChanged with
 * "Checked", while setting Name raises nothing.
 */
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Design;
using System.Reflection.Emit;
using System.Windows.Forms;
using System.Media;

namespace CalsaVel.Vegas
{
   public class BurgerMenuConfigItem : INotifyPropertyChanged
   {
      private bool m_checked = false;
      private string m_name = "";

      public BurgerMenuConfigItem(string name, bool isChecked)
      {
         m_name = name;
         m_checked = isChecked;
      }

      public string Name
      {
         get { return m_name; }
         set { m_name = value; }
      }

      public bool Checked
      {
         get { return m_checked; }
         set
         {
            // The event fires on every set, even when the value is unchanged.
            m_checked = value;
            OnPropertyChanged("Checked");
         }
      }

      public event PropertyChangedEventHandler PropertyChanged;
      protected void OnPropertyChanged(string name)
      {
         // Copying the delegate first keeps a concurrent unsubscribe from nulling it between the
         // check and the call.
         PropertyChangedEventHandler handler = PropertyChanged;
         if (handler != null)
         {
            handler(this, new PropertyChangedEventArgs(name));
         }
      }
   }
}
