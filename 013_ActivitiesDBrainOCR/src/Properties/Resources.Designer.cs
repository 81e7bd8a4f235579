// Written for the build: the designer file of these resources is absent; the keys come from DocumentType's Display attributes.
namespace Activities.DBrainOCR.Properties
{
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        public static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new global::System.Resources.ResourceManager("Activities.DBrainOCR.Properties.Resources", typeof(Resources).Assembly);

        public static global::System.Globalization.CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        public static string All => ResourceManager.GetString("All", resourceCulture);
        public static string BankCard => ResourceManager.GetString("BankCard", resourceCulture);
        public static string BirthCertificate => ResourceManager.GetString("BirthCertificate", resourceCulture);
        public static string DeathCertificate => ResourceManager.GetString("DeathCertificate", resourceCulture);
        public static string DivorceCertificate => ResourceManager.GetString("DivorceCertificate", resourceCulture);
        public static string DriverLicense1999PaperBack => ResourceManager.GetString("DriverLicense1999PaperBack", resourceCulture);
        public static string DriverLicense1999PaperFront => ResourceManager.GetString("DriverLicense1999PaperFront", resourceCulture);
        public static string DriverLicense1999PlasticFront => ResourceManager.GetString("DriverLicense1999PlasticFront", resourceCulture);
        public static string DriverLicense2011Back => ResourceManager.GetString("DriverLicense2011Back", resourceCulture);
        public static string DriverLicense2011Front => ResourceManager.GetString("DriverLicense2011Front", resourceCulture);
        public static string DriverLicense2014Back => ResourceManager.GetString("DriverLicense2014Back", resourceCulture);
        public static string HealthInsuranceCertficateMoscowCardFront => ResourceManager.GetString("HealthInsuranceCertficateMoscowCardFront", resourceCulture);
        public static string HealthInsuranceCertificateCardBack => ResourceManager.GetString("HealthInsuranceCertificateCardBack", resourceCulture);
        public static string HealthInsuranceCertificateCardFront => ResourceManager.GetString("HealthInsuranceCertificateCardFront", resourceCulture);
        public static string HealthInsuranceCertificatePaperFront => ResourceManager.GetString("HealthInsuranceCertificatePaperFront", resourceCulture);
        public static string InnPerson => ResourceManager.GetString("InnPerson", resourceCulture);
        public static string InsurancePlastic => ResourceManager.GetString("InsurancePlastic", resourceCulture);
        public static string KgzPassportMain => ResourceManager.GetString("KgzPassportMain", resourceCulture);
        public static string KgzPassportPlasticBlue => ResourceManager.GetString("KgzPassportPlasticBlue", resourceCulture);
        public static string KgzPassportPlasticRed => ResourceManager.GetString("KgzPassportPlasticRed", resourceCulture);
        public static string KzId1994Back => ResourceManager.GetString("KzId1994Back", resourceCulture);
        public static string KzId1994Front => ResourceManager.GetString("KzId1994Front", resourceCulture);
        public static string KzId2008Back => ResourceManager.GetString("KzId2008Back", resourceCulture);
        public static string KzId2008Front => ResourceManager.GetString("KzId2008Front", resourceCulture);
        public static string KzId2014Back => ResourceManager.GetString("KzId2014Back", resourceCulture);
        public static string KzId2014Front => ResourceManager.GetString("KzId2014Front", resourceCulture);
        public static string MarriageCertificate => ResourceManager.GetString("MarriageCertificate", resourceCulture);
        public static string MigrationCard => ResourceManager.GetString("MigrationCard", resourceCulture);
        public static string Ndfl2 => ResourceManager.GetString("Ndfl2", resourceCulture);
        public static string Ogrn => ResourceManager.GetString("Ogrn", resourceCulture);
        public static string Ogrnip => ResourceManager.GetString("Ogrnip", resourceCulture);
        public static string PassportMain => ResourceManager.GetString("PassportMain", resourceCulture);
        public static string PassportMainHandwritten => ResourceManager.GetString("PassportMainHandwritten", resourceCulture);
        public static string PassportRegistration => ResourceManager.GetString("PassportRegistration", resourceCulture);
        public static string PtsBack => ResourceManager.GetString("PtsBack", resourceCulture);
        public static string PtsFront => ResourceManager.GetString("PtsFront", resourceCulture);
        public static string RusInvoice => ResourceManager.GetString("RusInvoice", resourceCulture);
        public static string RusPassportGlobal2007Main => ResourceManager.GetString("RusPassportGlobal2007Main", resourceCulture);
        public static string RusPassportGlobal2014Main => ResourceManager.GetString("RusPassportGlobal2014Main", resourceCulture);
        public static string RusWorkPatent => ResourceManager.GetString("RusWorkPatent", resourceCulture);
        public static string SnilsFront => ResourceManager.GetString("SnilsFront", resourceCulture);
        public static string TjkPassportMain => ResourceManager.GetString("TjkPassportMain", resourceCulture);
        public static string TrafficAccidentNoticeBack => ResourceManager.GetString("TrafficAccidentNoticeBack", resourceCulture);
        public static string TrafficAccidentNoticeFront => ResourceManager.GetString("TrafficAccidentNoticeFront", resourceCulture);
        public static string UkrPassport2016Back => ResourceManager.GetString("UkrPassport2016Back", resourceCulture);
        public static string UkrPassport2016Front => ResourceManager.GetString("UkrPassport2016Front", resourceCulture);
        public static string UkrPassportMain1994Printed => ResourceManager.GetString("UkrPassportMain1994Printed", resourceCulture);
        public static string UzbPassportMain => ResourceManager.GetString("UzbPassportMain", resourceCulture);
        public static string VehicleRegistrationCertificateBack => ResourceManager.GetString("VehicleRegistrationCertificateBack", resourceCulture);
        public static string VehicleRegistrationCertificateFront => ResourceManager.GetString("VehicleRegistrationCertificateFront", resourceCulture);
        public static string UkrPassportMainRus1994Printed => ResourceManager.GetString("UkrPassportMainRus1994Printed", resourceCulture);
    }
}
