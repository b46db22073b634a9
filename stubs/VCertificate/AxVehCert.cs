// Stand-in for AxVCertificate.AxVehCert (AxInterop.VCertificate.dll), the ActiveX control of the
// vehicle-certificate (合格证) reader. InsuranceAppForm.GetVehCert creates it by reflection, adds it
// to its Controls, sets Veh_Baud and Veh_Connect, calls ViewBarcodeInfo and reads Veh_Tmxx.
// The scan reads the scanner's output from a file: $VEHCERT_FILE, else VehCert.txt next to this dll.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace AxVCertificate
{
    public class AxVehCert : AxHost
    {
        public AxVehCert() : base("5f0e6a4c-2b1d-4c3e-9a8f-7d6b5c4a3e21")
        {
        }

        public string Veh_Baud { get; set; } = "";

        /// <summary>The reader's port, e.g. "COM4".</summary>
        public string Veh_Connect { get; set; } = "";

        /// <summary>The barcode data of the last scan: the frame number (VIN).</summary>
        public string Veh_Tmxx { get; private set; } = "";

        public void ViewBarcodeInfo(string key)
        {
            string file = Environment.GetEnvironmentVariable("VEHCERT_FILE");
            if (string.IsNullOrEmpty(file))
                file = Path.Combine(Path.GetDirectoryName(typeof(AxVehCert).Assembly.Location), "VehCert.txt");
            if (!File.Exists(file))
                throw new InvalidOperationException("未检测到合格证扫描仪 (" + Veh_Connect + ")");
            Veh_Tmxx = File.ReadAllLines(file).Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? "";
        }

        // Mono's AxHost cannot host ActiveX: CreateHandle throws NotSupportedException (so does
        // Controls.Add on a shown form); SetVisibleCore and ProcessMnemonic (the form's Alt+key
        // handling asks every child) throw NotImplementedException. The reader has no window of
        // its own, so these do nothing.
        protected override void CreateHandle()
        {
        }

        protected override void SetVisibleCore(bool value)
        {
        }

        protected override bool ProcessMnemonic(char charCode)
        {
            return false;
        }
    }
}
