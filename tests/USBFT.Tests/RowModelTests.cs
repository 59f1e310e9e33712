/*
 * Checks every grid row model: setting each public string property must raise exactly one
 * PropertyChanged named after that property, in the order the properties are set.
 */
using System.Collections.Generic;
using System.Linq;
using USBFT.Model;
using USBFT.ViewModel;
using Xunit;

namespace USBFT.Tests
{
    public class RowModelTests
    {
        [Fact]
        public void EverySetterOfEveryGridRowNamesItsProperty()
        {
            var rows = new ViewModelBase[] { new USBSTORModel(), new MountedDevicesModel(), new MountPoints2Model(), new SetupapiModel(), new VolumeInfoCacheModel(), new WPDModel(), new WPDBUSENUMModel(), new Win10ELModel(), new Win7ELModel(), new LinuxModel(), new MacModel() };
            foreach (var row in rows)
            {
                var raised = new List<string>();
                row.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
                // Only string properties are set. Comparing the whole lists catches a setter that
                // raises a wrong name, raises twice or raises nothing.
                var properties = row.GetType().GetProperties().Where(p => p.PropertyType == typeof(string)).ToList();
                foreach (var property in properties)
                {
                    property.SetValue(row, "value");
                }

                Assert.Equal(properties.Select(p => p.Name), raised);
            }
        }
    }
}
