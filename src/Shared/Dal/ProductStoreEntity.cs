/*
 * Holds one ProductStore row's flags, keyed by UPC, plus the AuditSource written on save.
 */
namespace SmartGrocer.Shared.Dal.EntityClasses;

public class ProductStoreEntity
{
    public string Upc { get; set; }
    /// <summary>
    /// True only when the lookup found no row.
    /// </summary>
    public bool IsNew { get; set; }
    public bool Wic { get; set; }
    public bool WicCvv { get; set; }
    public bool QhpQualifiedHealthcareItem { get; set; }
    public bool RxPrescriptionItem { get; set; }
    public string AuditSource { get; set; }
}
