/*
 * Maps a remote gateway error or warning code to a fixed Turkish description, matching the code
 * case-insensitively in one switch. A code that matches no case gets a generic unknown-error
 * description. When that unmatched input is not blank, the description is prefixed with the code
 * itself, so the caller's value is still visible in the result.
 */
namespace SMSCenter.Gateway.Gateways.TelvirixSSGGateway
{
    /// <summary>
    /// Stateless holder for the lookup. Its only member is static, so callers use the class name
    /// and never need an instance.
    /// </summary>
    public class TelvirixSSGErrorCodes
    {
        /// <summary>
        /// Returns the verbose description of the Telvirix gateway error codes,
        /// or the error code if an error description equivalent could not be found.
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns>Verbose description of the Telvirix error code.</returns>
        public static string GetErrorDescription(string errorCode)
        {
            // Set only in the default branch. It decides below whether the code is prepended, so a
            // recognised code returns its description alone.
            var unknownError = false;
            // Declared without a value. The reads below compile only because every switch branch,
            // default included, assigns it.
            string errorDescription;
            // Upper-casing lets input such as "ssg-err-104" hit the "SSG-ERR-104" case. A null
            // errorCode throws here, before any null check, so the blank test further down only
            // catches empty or whitespace codes.
            switch (errorCode.ToUpper())
            {
                #region gateway error

                // Gateway-side codes in the 100s. Several cases share wording, for example
                // SSG-ERR-129 and SSG-ERR-133 return the same text, so the description alone does
                // not identify the code.
                case "SSG-ERR-104":
                    errorDescription = "Sms içeriği devam edilebilir değil.";
                    break;
                case "SSG-ERR-105":
                    errorDescription = "Fazla tekrar denemesi, daha sonra tekrar deneyin.";
                    break;
                case "SSG-ERR-106":
                    errorDescription = "Servis uygulmasının tekli ödeme tanımı mecvut değil.";
                    break;
                case "SSG-ERR-107":
                    errorDescription = "Mesaj durumu güncellenemiyor.";
                    break;
                case "SSG-ERR-108":
                    errorDescription = "Mesaj iletim durumu alınamadı.";
                    break;
                case "SSG-ERR-109":
                    errorDescription = "Mesaj güncelleme alınırken hata oluştu.";
                    break;
                case "SSG-ERR-110":
                    errorDescription = "Birden fazla ödeme noktası tanımlandı.";
                    break;
                case "SSG-ERR-113":
                    errorDescription = "Geçersiz gönderilecek numara listesi.";
                    break;
                case "SSG-ERR-119":
                    errorDescription = "İletim raporu için data bulunamadı.";
                    break;
                case "SSG-ERR-120":
                    errorDescription = "İletim raporuna ekleme yada güncelleme yapılamaz.";
                    break;
                case "SSG-ERR-121":
                    errorDescription = "İletim raporu durumu güncellenemez.";
                    break;
                case "SSG-ERR-122":
                    errorDescription = "Fazla frekansta talep.";
                    break;
                case "SSG-ERR-123":
                    errorDescription = "Verilen sesssionId'de iletim durumu bulunamadı.";
                    break;
                case "SSG-ERR-124":
                    errorDescription = "Sms ACK zaman aşımı.";
                    break;
                case "SSG-ERR-129":
                    errorDescription = "Geçersiz başlama ve durma süresi.";
                    break;
                case "SSG-ERR-130":
                    errorDescription = "Servis uygulmasının çoklu ödeme tanımı mecvut değil.";
                    break;
                case "SSG-ERR-131":
                    errorDescription = "Geçersiz TransactionID.";
                    break;
                case "SSG-ERR-132":
                    errorDescription = "Bitme süresi başlama süresinden önce olamaz.";
                    break;
                case "SSG-ERR-133":
                    errorDescription = "Geçersiz başlama ve durma süresi.";
                    break;
                case "SSG-ERR-134":
                    errorDescription = "Başlama tarihi bugun ve bugunden önce olamaz.";
                    break;
                case "SSG-ERR-135":
                    errorDescription = "Set edilen zaman başlama tarihiden önce bitme zamanından sonra olamaz.";
                    break;
                case "SSG-ERR-136":
                    errorDescription = "Başlama tarihi makimum belirtilen tarihten sonraya ayarlanamaz.";
                    break;
                case "SSG-ERR-137":
                    errorDescription = "Başlama tarihi ile bitiş tarihi arasında ki fark belirtilen değerden büyük olamaz.";
                    break;
                case "SSG-ERR-138":
                    errorDescription = "Bitiş süresi şimdiden önce olamaz.";
                    break;
                case "SSG-ERR-139":
                    errorDescription = "Planlanan mesaj tablosu full dolu yeni bir kayıt eklenemez.";
                    break;
                case "SSG-ERR-140":
                    errorDescription = "Planan mesaj iptal edilemez.";
                    break;
                case "SSG-ERR-141":
                    errorDescription = "Planan mesajlar arasında bu transactionID kayıt yok.";
                    break;
                case "SSG-ERR-142":
                    errorDescription = "Planan mesaj belirtilen süreden sonra transactionı iptal edilemez.";
                    break;
                case "SSG-ERR-143":
                    errorDescription = "Durma süresi ve bitiş tarihi var ise başlama süresi boş kalamaz.";
                    break;

                #endregion gateway error

                #region gsm error

                // GSM and operator codes in the 2000s and 3000s. SSG-ERR-2002, 2003, 2006 and 2007
                // all yield the same description.
                case "SSG-ERR-2001":
                    errorDescription = "SMS gönderilenden kaynaklanan hata (Tel kapalı, SIM hafızası dolu vb).";
                    break;
                case "SSG-ERR-2002":
                    errorDescription = "GSM operatörü kaynaklı teknik hata.";
                    break;
                case "SSG-ERR-2003":
                    errorDescription = "GSM operatörü kaynaklı teknik hata.";
                    break;
                case "SSG-ERR-2004":
                    errorDescription = "SMS gönderilen numara kullanılmıyor.";
                    break;
                case "SSG-ERR-2005":
                    errorDescription = "Diğer teknik hata (GSM ya da SMS gönderilenden kaynaklanan hata).";
                    break;
                case "SSG-ERR-2006":
                    errorDescription = "GSM operatörü kaynaklı teknik hata.";
                    break;
                case "SSG-ERR-2007":
                    errorDescription = "GSM operatörü kaynaklı teknik hata.";
                    break;
                case "SSG-ERR-2008":
                    errorDescription = "SMS gönderilenden kaynaklanan hata.";
                    break;
                case "SSG-ERR-3001":
                    errorDescription = "TürkTelekom şebekesi kaynaklı hata.";
                    break;
                case "SSG-ERR-3010":
                    errorDescription = "SMS Gönderilen numara SMS alımına izin vermiyor.";
                    break;

                #endregion gsm error

                #region warnings

                // Warning codes use the SSG-WARN prefix but go through the same lookup. Like any
                // other matched case, they are returned without the code prefix.
                case "SSG-WARN-120":
                    errorDescription = "İletim raporu ulaştı.";
                    break;
                case "SSG-WARN-121":
                    errorDescription = "İletim raporu tamamlanmamış.";
                    break;

                #endregion warnings

                // Any unmatched code lands here, including an empty string, whose upper-cased form
                // matches no case.
                default:
                    errorDescription = "Uzak sunucudan gelen tanimsiz hata.";
                    unknownError = true;
                    break;
            }
            // Worked cases: "ssg-err-999" returns "ssg-err-999: " followed by the generic text,
            // keeping the caller's original casing because errorCode, not its upper-cased copy, is
            // interpolated. "" or "   " returns the generic text alone.
            if (unknownError && !string.IsNullOrWhiteSpace(errorCode))
            {
                errorDescription = $"{errorCode}: {errorDescription}";
            }
            // Every branch, default included, assigns a non-null literal, so the result is never
            // null.
            return errorDescription;
        }
    }
}
