/*
 * Turns a gateway result code into a readable Turkish description by exact string lookup. The
 * codes come in two shapes: short numeric strings such as "12" or "-1", and composite operator
 * strings such as "9-024-Abone telefonu kapali". Composite strings mostly map to their own text
 * plus a trailing period. Any code without an entry gets a fixed fallback text, and a non-blank
 * code is placed in front of that fallback.
 */
namespace SMSCenter.Gateway.Gateways.TelvirixGateway
{
    /// <summary>
    /// Holds no state; its only member is static and can be called without an instance.
    /// </summary>
    public class TelvirixErrorCodes
    {

        /// <summary>
        /// Matches errorCode against the table in one switch expression, then post-processes
        /// misses. For example, "12" returns its table text unchanged. An unknown "999" becomes
        /// "999: " followed by the fallback text. A null or blank code returns only the fallback.
        /// The result is never null, and the success code "0" is returned as a description like any
        /// other.
        /// </summary>
        public static string GetErrorDescription(string errorCode)
        {
            // Becomes true only when the table had no entry, so table hits are never prefixed with
            // the code.
            bool isRemoteError = false;
            // Matching is ordinal and case-sensitive, with no trimming. "9-024-Abone telefonu
            // kapali" with and without a trailing period are separate keys that give the same
            // text. A null errorCode falls through to the discard arm.
            string errorMessage = errorCode switch
            {
                "0" => "MS gonderilmek icin mesaj merkezine iletildi",
                "10" => "Başlangıç veya bitiş tarihi formatı hatalı.( ddMMyyyyHHmm )",
                "11" => "Header bilgisi yanlış veya sistemde tanımlı degil.",
                "12" => "Kullanıcı adı veya parola yanlış.",
                "13" => "Hatalı isavea parametresi.",
                "14" => "Hatalı SMStype parametresi.",
                "15" => "Hatalı SMSmessage parametresi (Boş ya da çok uzun).",
                "16" => "XML formatı yanlış.",
                "17" => "Hatalı GSM no formatı. GSM no Türkiye için 90 ile (0090 kabul edilmez), yurt dışı için 00 ile başlamalı ve minimum 12 hane olmalıdır.",
                "20" => "Bitiş tarihi başlangıç tarihinden önce.",
                "21" => "Şimdiki tarih ile başlangıç tarihi arasındaki fark 3 günden fazla.",
                "22" => "Bitiş tarihi ile başlangıç tarihi arasındaki fark 3 günden fazla.",
                "25" => "Mesaj id format hatası.",
                "28" => "XML gönderiminde max gönderim sayısı (max:1000 SMS, TC Kimlik Numarası ile yapılan gönderimlerde max:20 SMS) aşıldı.",
                "29" => "Hattın durumu SMS gönderimi için uygun değildir.",
                "30" => "WAP Push içeriği max uzunluğu (WAP Push link + SMS başlığı + SMS içeriği toplamı) (max:746 karakter) aşıldı.",
                "31" => "Bitiş tarihi ile başlangıç tarihi arasındaki fark 30 dakikadan az.",
                "35" => "Yetki hatası.",
                "37" => "TC Kimlik Numarasına ait aktif bir numara bulunamadı.",
                "39" => "isTelvirix parametresi true olarak girildi fakat numara Telvirix hattına ait değil.",
                "40" => "Kullanıcı hesabı bloke durumda.",
                "67" => "Deneme hesabı SMS gönderim limiti aşıldı.",
                "68" => "Deneme hesabı kullanım süresi doldu.",
                "70" => "TX tipinde SMS gönderim yetki hatası.",
                "71" => "BIN tipinde SMS gönderim yetki hatası.",
                "72" => "F_TX tipinde SMS gönderim yetki hatası.",
                "73" => "UC tipinde SMS gönderim yetki hatası.",
                "74" => "Dosya yükleme yöntemi ile SMS gönderim yetki hatası.",
                "75" => "isTelvirix (Onnet) parametresi ile SMS gönderim yetki hatası.",
                "76" => "Veritabanı zaman aşımı.",
                "77" => "Yanlızca TCKNO SMS gönderim/raporlama yetkiniz vardır.",
                "78" => "TCKNO SMS gönderim/raporlama yetkiniz yoktur.",
                "79" => "KKTC numaralarına SMS gönderim yetkiniz yoktur.",
                "200" => "VERGINO SMS gonderim/raporlama yetkiniz yoktur.",
                "201" => "Belirtilen Vergi Numarası ile eşleşen bir numara bulunamadı.",
                "202" => "Belirtilen Vergi Numarası ile eşleşen numaralara vergi numarasi kullanılarak kısa mesaj gönderimi yapılamaz.",
                "-1" => "Sistem hatası.",
                "9-024-Abone telefonu kapali" => "9-024-Abone telefonu kapali.",
                "8-075-Abone bulunamadi" => "8-075-Abone bulunamadi.",
                "8-014-Sistem Hatasi" => "8-014-Sistem Hatasi.",
                "0-000-Basarili" => "0-000-Basarili.",
                "8-004-Abone SMS servisini desteklemiyor" => "8-004-Abone SMS servisini desteklemiyor.",
                "9-015-Telefon Kaynakli Problem" => "9-015-Telefon Kaynakli Problem.",
                "9-048-Sistem Hatasi" => "9-048-Sistem Hatasi.",
                "9-255-Sistem Hatasi" => "9-255-Sistem Hatasi.",
                "9-005-Abone Mesaj Alimina Kisitli" => "9-005-Abone Mesaj Alimina Kisitli.",
                "4-500-Iys izini bulunmamaktadir." => "4-500-Iys izini bulunmamaktadir.(Alıcı Operatör IYS kontrolüne takılmış)",
                "8-001-Bilinmeyen Numara" => "8-001-Bilinmeyen Numara.",
                "8-015-Telefon Kaynakli Problem" => "8-015-Telefon Kaynakli Problem.",
                "Iys izini bulunmamaktadir.-500" => "Iys izini bulunmamaktadir.-500.",
                "9-032-Cihaz Mesaj Hafizasi Dolu" => "9-032-Cihaz Mesaj Hafizasi Dolu.",
                "9-008-Abone Kapsama Alani Disinda" => "9-008-Abone Kapsama Alani Disinda.",
                "9-003-Yetkisiz abone" => "9-003-Yetkisiz abone.",
                "Sistem Hatasi-255" => "Sistem Hatasi-255.",
                "SMS Cikis adresi hatali-98" => "SMS Cikis adresi hatali-98.",
                "9-057-Sistem Hatasi" => "9-057-Sistem Hatasi.",
                "9-007-Cihaz SMS alimini desteklemiyor" => "9-007-Cihaz SMS alimini desteklemiyor.",
                "9-002-Bilinmeyen Numara" => "9-002-Bilinmeyen Numara.",
                "9-023-Telefon Isletim Sistemi Mesgul" => "9-023-Telefon Isletim Sistemi Mesgul.",
                "9-024-Abone telefonu kapali." => "9-024-Abone telefonu kapali.",
                "9-051-Sistem Hatasi" => "9-051-Sistem Hatasi.",
                "Hatali Numara-1078" => "Hatali Numara-1078.",
                "Yetkisiz abone-3" => "Yetkisiz abone-3",
                "Ayni Aboneye Yogun Gonderim-66" => "Ayni Aboneye Yogun Gonderim-66",
                _ => null,
            };
            // A null here can only come from the discard arm, which marks the code as unknown.
            if (errorMessage == null)
            {
                errorMessage = "Uzak sunucudan gelen tanimsiz hata.";
                isRemoteError = true;
            }
            // Blank codes skip the prefix, so callers never get text that starts with ": ".
            if (isRemoteError && !string.IsNullOrWhiteSpace(errorCode))
                errorMessage = errorCode + ": " + errorMessage;

            // Either a table entry, the bare fallback, or "code: fallback".
            return errorMessage;
        }
    }
}
