/*
 * Shows the map's graphics layers in a child window and lets the user pick one. Each list item
 * keeps its layer in Tag, and OK copies that Tag into SelectedLayer before closing with
 * DialogResult true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Extensibility;

namespace SymbolAssociationCommand
{
    public partial class SelectLayerDialog : ChildWindow
    {
        public Layer SelectedLayer { get; set; }
        private Map map;

        public SelectLayerDialog(Map map)
        {
            this.map = map;
            InitializeComponent();

            // OK starts disabled so that OKButton_Click can cast SelectedItem without a null
            // check.
            OKButton.IsEnabled = false;
            foreach (Layer layer in this.map.Layers)
            {
                if (layer is GraphicsLayer)
                {
                    ListBoxItem lbItem = new ListBoxItem();
                    // The label is the layer's attached name; if that name isn't a string, the
                    // item shows no text.
                    lbItem.Content = layer.GetValue(MapApplication.LayerNameProperty) as string;
                    lbItem.Tag = layer;
                    lbLayers.Items.Add(lbItem);
                }
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem lbItem = (ListBoxItem)lbLayers.SelectedItem;
            SelectedLayer = (Layer)lbItem.Tag;
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void lbLayers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection disables OK again.
            OKButton.IsEnabled = lbLayers.SelectedItem != null;
        }
    }
}
