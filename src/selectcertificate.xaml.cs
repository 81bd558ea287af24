/*
 * Shows a modal dialog listing certificates in a grid and returns the one the user picked.
 * GetCertificate builds the window with a caption and preselected thumbprint, then blocks on
 * ShowDialog. The grid's selection events keep SelectedCertificate current, and the OK and Cancel
 * handlers set DialogResult to close the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;

namespace Support
{
    public partial class SelectCertificate : Window
    {
        public IEnumerable<X509Certificate2> Certificates { get; set; }

        private X509Certificate2 SelectedCertificate { get; set; }

        public SelectCertificate(IEnumerable<X509Certificate2> store, string thumbPrint = null)
        {
            if (store == null) throw new ArgumentNullException("store");
            // Copying to an array lets the grid binding and the thumbprint search share one fixed
            // set instead of enumerating the source twice.
            this.Certificates = store.ToArray();

            InitializeComponent();
            this.certificatesGrid.ItemsSource = this.Certificates;
            // A thumbprint with no match falls back to the first certificate, and an empty store
            // leaves nothing selected.
            this.certificatesGrid.SelectedItem =
                this.Certificates.FirstOrDefault(curr => curr.Thumbprint == thumbPrint) ?? this.Certificates.FirstOrDefault();
        }

        private void OnSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Only the first newly selected cell's row counts, and a cleared selection sets null,
            // so OK then returns null.
            this.SelectedCertificate = e.AddedCells.Count == 0 ? null : e.AddedCells[0].Item as X509Certificate2;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        public static X509Certificate2 GetCertificate(Store store, string thumbprint, string caption)
        {
            var selectCertificateWindow = new SelectCertificate(store, thumbprint) 
                { caption = { Text = caption }, Owner = Application.Current.MainWindow };
            var dialogResult = selectCertificateWindow.ShowDialog();

            // Cancel, or closing the window without a result, returns null.
            return dialogResult.HasValue && dialogResult.Value ? selectCertificateWindow.SelectedCertificate : null;
        }
    }
}
