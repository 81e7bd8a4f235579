/*
 * Lists the document kinds the OCR activity can be asked to recognise. Each kind is one enum
 * member that pairs a snake_case string, attached with ApiName, with a localized label taken from
 * Resources through the DataAnnotations Display attribute. The zero member All stands apart: it
 * has a label but no ApiName string. No member after All is given an explicit number, so the order
 * of declaration fixes every numeric value.
 */
using System.ComponentModel.DataAnnotations;
using Activities.DBrainOCR.Properties;

namespace Activities.DBrainOCR;

/// <summary>
/// Values run from 0 for All up to 50 for the last member, one per declared name. The compiler
/// gives each implicit member the previous value plus one, so BankCard is 1 and BirthCertificate is
/// 2.
/// </summary>
public enum DocumentType
{
    /// <summary>
    /// All is pinned to 0, which is also default(DocumentType), so an unset field or a
    /// zero-initialized value reads as All. It carries only a Display label, so a reflection lookup
    /// of ApiName on this member finds no attribute.
    /// </summary>
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.All))]
    All = 0,

    /// <summary>
    /// Display with ResourceType makes DisplayAttribute.GetName() read the static Resources
    /// property named by Name, here Resources.BankCard. The shown label therefore follows the
    /// current UI culture, while the ApiName string stays the same in every culture.
    /// </summary>
    [ApiName("bank_card")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.BankCard))]
    BankCard,

    [ApiName("birth_certificate")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.BirthCertificate))]
    BirthCertificate,

    [ApiName("death_certificate")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DeathCertificate))]
    DeathCertificate,

    [ApiName("divorce_certificate")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DivorceCertificate))]
    DivorceCertificate,

    /// <summary>
    /// Sides and print variants are separate members, so a licence with a front and a back takes
    /// two values: 5 for this paper back and 6 for the paper front, each with its own ApiName
    /// string.
    /// </summary>
    [ApiName("driver_license_1999_paper_back")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DriverLicense1999PaperBack))]
    DriverLicense1999PaperBack,

    [ApiName("driver_license_1999_paper_front")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DriverLicense1999PaperFront))]
    DriverLicense1999PaperFront,

    [ApiName("driver_license_1999_plastic_front")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DriverLicense1999PlasticFront))]
    DriverLicense1999PlasticFront,

    [ApiName("driver_license_2011_back")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DriverLicense2011Back))]
    DriverLicense2011Back,

    [ApiName("driver_license_2011_front")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DriverLicense2011Front))]
    DriverLicense2011Front,

    [ApiName("driver_license_2014_back")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DriverLicense2014Back))]
    DriverLicense2014Back,

    [ApiName("health_insurance_certficate_moscow_card_front")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.HealthInsuranceCertficateMoscowCardFront))]
    HealthInsuranceCertficateMoscowCardFront,

    [ApiName("health_insurance_certificate_card_back")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.HealthInsuranceCertificateCardBack))]
    HealthInsuranceCertificateCardBack,

    [ApiName("health_insurance_certificate_card_front")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.HealthInsuranceCertificateCardFront))]
    HealthInsuranceCertificateCardFront,

    [ApiName("health_insurance_certificate_paper_front")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.HealthInsuranceCertificatePaperFront))]
    HealthInsuranceCertificatePaperFront,

    [ApiName("inn_person")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.InnPerson))]
    InnPerson,

    [ApiName("insurance_plastic")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.InsurancePlastic))]
    InsurancePlastic,

    [ApiName("kgz_passport_main")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.KgzPassportMain))]
    KgzPassportMain,

    [ApiName("kgz_passport_plastic_blue")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.KgzPassportPlasticBlue))]
    KgzPassportPlasticBlue,

    [ApiName("kgz_passport_plastic_red")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.KgzPassportPlasticRed))]
    KgzPassportPlasticRed,

    [ApiName("kz_id_1994_back")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.KzId1994Back))]
    KzId1994Back,

    [ApiName("kz_id_1994_front")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.KzId1994Front))]
    KzId1994Front,

    [ApiName("kz_id_2008_back")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.KzId2008Back))]
    KzId2008Back,

    [ApiName("kz_id_2008_front")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.KzId2008Front))]
    KzId2008Front,

    [ApiName("kz_id_2014_back")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.KzId2014Back))]
    KzId2014Back,

    [ApiName("kz_id_2014_front")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.KzId2014Front))]
    KzId2014Front,

    [ApiName("marriage_certificate")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.MarriageCertificate))]
    MarriageCertificate,

    [ApiName("migration_card")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.MigrationCard))]
    MigrationCard,

    [ApiName("ndfl2")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Ndfl2))]
    Ndfl2,

    [ApiName("ogrn")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Ogrn))]
    Ogrn,

    [ApiName("ogrnip")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Ogrnip))]
    Ogrnip,

    /// <summary>
    /// The ApiName string is independent of the member name. Renaming a member such as PassportMain
    /// (31) leaves the string it carries unchanged; only editing the attribute argument changes it.
    /// </summary>
    [ApiName("passport_main")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.PassportMain))]
    PassportMain,

    [ApiName("passport_main_handwritten")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.PassportMainHandwritten))]
    PassportMainHandwritten,

    [ApiName("passport_registration")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.PassportRegistration))]
    PassportRegistration,

    [ApiName("pts_back")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.PtsBack))]
    PtsBack,

    [ApiName("pts_front")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.PtsFront))]
    PtsFront,

    [ApiName("rus_invoice")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.RusInvoice))]
    RusInvoice,

    [ApiName("rus_passport_global_2007_main")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.RusPassportGlobal2007Main))]
    RusPassportGlobal2007Main,

    [ApiName("rus_passport_global_2014_main")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.RusPassportGlobal2014Main))]
    RusPassportGlobal2014Main,

    [ApiName("rus_work_patent")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.RusWorkPatent))]
    RusWorkPatent,

    /// <summary>
    /// SnilsFront has no matching back member in this enum, so only this one side has a value.
    /// </summary>
    [ApiName("snils_front")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.SnilsFront))]
    SnilsFront,

    [ApiName("tjk_passport_main")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.TjkPassportMain))]
    TjkPassportMain,

    [ApiName("traffic_accident_notice_back")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.TrafficAccidentNoticeBack))]
    TrafficAccidentNoticeBack,

    [ApiName("traffic_accident_notice_front")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.TrafficAccidentNoticeFront))]
    TrafficAccidentNoticeFront,

    [ApiName("ukr_passport_2016_back")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.UkrPassport2016Back))]
    UkrPassport2016Back,

    [ApiName("ukr_passport_2016_front")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.UkrPassport2016Front))]
    UkrPassport2016Front,

    [ApiName("ukr_passport_main_1994_printed")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.UkrPassportMain1994Printed))]
    UkrPassportMain1994Printed,

    [ApiName("uzb_passport_main")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.UzbPassportMain))]
    UzbPassportMain,

    [ApiName("vehicle_registration_certificate_back")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.VehicleRegistrationCertificateBack))]
    VehicleRegistrationCertificateBack,

    [ApiName("vehicle_registration_certificate_front")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.VehicleRegistrationCertificateFront))]
    VehicleRegistrationCertificateFront,

    /// <summary>
    /// This member sits last, outside the alphabetical order its neighbours follow, and takes 50.
    /// Because values are implicit, inserting a new member above it instead of appending at the end
    /// would shift the number of every member below the insertion point. That would change what any
    /// stored or serialized integer maps to.
    /// </summary>
    [ApiName("ukr_passport_main_rus_1994_printed")]
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.UkrPassportMainRus1994Printed))]
    UkrPassportMainRus1994Printed
}
