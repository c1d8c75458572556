/*
 * Maps a status or error code string from the remote Turkcell service to a fixed Turkish
 * description through one static switch. Matching is exact, ordinal text comparison, so a code
 * with surrounding whitespace or another spelling is not recognized. A recognized code returns its
 * description alone. Any unrecognized, non-blank code falls to the default branch and comes back
 * with the code written in front, so the caller still sees what was received. Nothing is stored
 * between calls; every result depends only on the argument.
 */
using System;

namespace SMSCenter.Gateway.Gateways.TurkcellGateway
{
    /// <summary>
    /// Has no instance members; its single method is static and is called without creating an
    /// instance.
    /// </summary>
    public class TurkcellErrorCodes
    {
        /// <summary>
        /// Returns the description for errorCode through a switch over string literals; the default
        /// branch then marks the result for prefixing, and the check after the switch adds the
        /// code. Example: "-102" returns "Gecersiz sifre" unchanged, while "-5" matches no label
        /// and returns "-5: Uzak sunucudan gelen tanimsiz hata.". A null, empty or blank code also
        /// reaches default but is returned without a prefix.
        /// </summary>
        public static string GetErrorDescription(string errorCode)
        {
            // Despite its name, this flag becomes true only when the switch finds no matching
            // label; it alone decides whether the code is written in front of the description.
            bool isKnow = false;
            // Every branch assigns this, default included, so it is always definitely assigned
            // before the return.
            string errorDescription;
            // A switch on a null string matches no case label and goes to default, so null needs
            // no separate check before this point. The order of the case labels does not change
            // which one matches.
            switch (errorCode)
            {
                // Most codes are negative integers kept as strings and compared as text, so "-01"
                // or "- 1" does not match "-1" and falls to default.
                case "-1":
                    errorDescription = "Kapali oturum";
                    break;
                case "-2":
                    errorDescription = "Gecersiz oturum";
                    break;
                case "-101":
                    errorDescription = "Taninmayan kullanici";
                    break;
                case "-102":
                    errorDescription = "Gecersiz sifre";
                    break;
                case "-103":
                    errorDescription = "Gecersiz kullanici";
                    break;
                case "-104":
                    errorDescription = "Gecersiz IP adresi";
                    break;
                case "-125":
                    errorDescription = "Kullanicinin bu platformu kullanmaya yetkisi yok";
                    break;
                case "-126":
                    errorDescription = "Kullanici turu hatasi";
                    break;
                case "-127":
                    errorDescription = "Kullanici ismi bos";
                    break;
                case "-128":
                    errorDescription = "Sifre bos";
                    break;
                case "-129":
                    errorDescription = "Taninmayan IP adresi";
                    break;
                case "-132":
                    errorDescription = "Turkcell abonesi degil";
                    break;
                case "-200":
                    errorDescription = "Gecerli bir servisi yok (servis kodu-variant_id)";
                    break;
                case "-201":
                    errorDescription = "Servis bu kullaniciya ait degil";
                    break;
                case "-202":
                    errorDescription = "Calisma zamani sinirlamasi ";
                    break;
                case "-203":
                    errorDescription = "Gecersiz kisa numara";
                    break;
                case "-226":
                    errorDescription = "Parametre hatasi (Kullanici adi)";
                    break;
                case "-227":
                    errorDescription = "Parametre hatasi (servis kodu-variant_id)";
                    break;
                case "-228":
                    errorDescription = "Parametre hatasi (servis tipi)";
                    break;
                case "-229":
                    errorDescription = "Parametre hatasi (session id)";
                    break;
                case "-230":
                    errorDescription = "Parametre hatasi (Message id)";
                    break;
                case "-242":
                    errorDescription = "Parametre hatasi (Short Number)";
                    break;
                case "-243":
                    errorDescription = "Parametre hatasi (Indicator)";
                    break;
                case "-244":
                    errorDescription = "Parametre hatasi (Validity Period)";
                    break;
                case "-300":
                    errorDescription = "Uzun (Concat) mesaj en az iki parcadan olusmali ";
                    break;
                case "-401":
                    errorDescription = "Gonderim limit hatasi ";
                    break;
                case "-422":
                    errorDescription = "Gecersiz parametre (Raporlama talebi)";
                    break;
                case "-423":
                    errorDescription = "SDATE bir zaman degerini icermeli ";
                    break;
                case "-424":
                    errorDescription = "DDATE SDATE’den kucuk olamaz ";
                    break;
                case "-425":
                    errorDescription = "Msisdn adedi icerik adedinden farkli ";
                    break;
                case "-426":
                    errorDescription = "Ilgili Msisdn’e mesaj gonderim izni yok";
                    break;
                case "-427":
                    errorDescription = "Ozelcell uyesi";
                    break;
                case "-428":
                    errorDescription = "Gecersiz CONTENT_ID";
                    break;
                case "-429":
                    errorDescription = "CHARHING_MULT bos, dolu olmali";
                    break;
                case "-430":
                    errorDescription = "Cevrilecek servis numarasi bulunamadi ";
                    break;
                case "-431":
                    errorDescription = "Gecersiz CHARGING_MULT";
                    break;
                case "-432":
                    errorDescription = "CONTENT_ID bos, dolu olmali";
                    break;
                case "-433":
                    errorDescription = "CHARGING_MULT kullanilamaz";
                    break;
                case "-434":
                    errorDescription = "CONTENT_ID 3 basamaktan daha uzun olamaz";
                    break;
                case "-436":
                    errorDescription = "SRC_MSISDN bos, dolu olmali";
                    break;
                case "-437":
                    errorDescription = "Alfanumerik gonderen kullanilamaz";
                    break;
                case "-438":
                    errorDescription = "Gecersiz Stype";
                    break;
                case "-439":
                    errorDescription = "SRC_MSISDN kullanilamaz";
                    break;
                case "-440":
                    errorDescription = "SENDER alfanumerik olmali";
                    break;
                case "-441":
                    errorDescription = "SENDER tanimli olmali";
                    break;
                case "-442":
                    errorDescription = "SRC_MSISDN, Msisdn araliginda degil";
                    break;
                case "-443":
                    errorDescription = "Msisdn araligi tanimlanmamis";
                    break;
                case "-444":
                    errorDescription = "Mesaj filtreleme nedeniyle reddedildi. (Abone istemiyor)";
                    break;
                case "-445":
                    errorDescription = "DDATE (SDATE+Validity Period) su anki tarihten buyuk olmali";
                    break;
                case "-446":
                    errorDescription = "Tum mesajlar hatali";
                    break;
                case "-447":
                    errorDescription = "Bir Concat mesaj max. 4 parcadan olusabilir.";
                    break;
                case "-448":
                    errorDescription = "Servisin calisma suresi dolmus. ";
                    break;
                case "-449":
                    errorDescription = "Mesaj icerik boyutu , limiti asiyor Veya Turkce karakter iceriyor.";
                    break;
                case "-450":
                    errorDescription = "Sistem hatasi (Servis problemi)";
                    break;
                case "-451":
                    errorDescription = "Mesaj SimCard Filtrelemesi nedeniyle reddedildi";
                    break;
                case "-461":
                    errorDescription = "Segment Type parametresi bos";
                    break;
                case "-462":
                    errorDescription = "Servis aktif degil";
                    break;
                case "-463":
                    errorDescription = "Servis limiti belirtilmemis";
                    break;
                case "-464":
                    errorDescription = "Sender bilgisinin girilmesi gerekiyor";
                    break;
                case "-465":
                    errorDescription = "Platform ID eslestirme hatasi";
                    break;
                case "-466":
                    errorDescription = "Gecersiz Validity Period";
                    break;
                case "-467":
                    errorDescription = "Concat Mesaj Uzunluk Hatasi";
                    break;
                case "-700":
                    errorDescription = "Izin yok";
                    break;
                case "-801":
                    errorDescription = "pMsdisn adedi pContent adedinden farkli ";
                    break;
                case "-802":
                    errorDescription = "Gecersiz seri (concatenated) ikili (binary) mesaj ";
                    break;
                case "-803":
                    errorDescription = "pContent adedi pXser adedinden farkli ";
                    break;
                case "-808":
                    errorDescription = "Istenen sms adedi limitleri asiyor ";
                    break;
                case "-1101":
                    errorDescription = "Yetersiz kontor";
                    break;
                // -1102 and -1103 return the same text, so the two codes cannot be told apart from
                // the description alone.
                case "-1102":
                    errorDescription = "PTS Dahili Hata";
                    break;
                case "-1103":
                    errorDescription = "PTS Dahili Hata";
                    break;
                case "-1104":
                    errorDescription = "Gecersiz Msisdn";
                    break;
                case "-1105":
                    errorDescription = "Sebeke Arayuz Hatasi ";
                    break;
                case "-1107":
                    errorDescription = "PTS Dogrulama ya da Yetkilendirme Hatasi ";
                    break;
                case "-1108":
                    errorDescription = "PTS-Sebeke arayuzu Baglanti Problemi ";
                    break;
                case "-1109":
                    errorDescription = "Sistem mesgul hatasi";
                    break;
                case "-2098":
                    errorDescription = "PTS Iletisim Hatasi ";
                    break;
                case "-9005":
                    errorDescription = "Veri yok.";
                    break;
                // These labels come after higher codes in the source; each label is distinct, so
                // where they sit has no effect on the result.
                case "-233":
                    errorDescription = "Parametre Hatasi (Sdate)";
                    break;
                case "-234":
                    errorDescription = "Parametre Hatasi (TRUSTED_DATE)";
                    break;
                case "-452":
                    errorDescription = " TRUSTED_DATE sysdate ten kucuk olamaz";
                    break;
                case "-453":
                    errorDescription = "TRUSTED_DATE simkart degisiklik tarihinden kucuk";
                    break;
                // From here on several descriptions contain Turkish letters outside ASCII, while
                // most earlier ones are written in plain ASCII; both forms are returned exactly as
                // written.
                case "-470":
                    errorDescription = "Bir TC Kimlik No’ya karşılık msisdn bulunamadı";
                    break;
                case "-471":
                    errorDescription = "Bir TC Kimlik No’ya karşılık birden fazla msisdn bulundu";
                    break;
                case "-475":
                    errorDescription = "Geçersiz TC Kimlik No";
                    break;
                case "-3000":
                    errorDescription = "Veri bulunamadı";
                    break;
                case "-3001":
                    errorDescription = "Firmanın TC Kimlik No ise SMS gönderim yetkisi bulunmuyor";
                    break;
                case "-3010":
                    errorDescription = "TC kimlik No ile SMS gönderilirken sadece bir tane içerik gönderilebilir";
                    break;
                case "-3099":
                    errorDescription = "TC Kimlik No kontrolü yapan web servisten hata döndü";
                    break;
                case "-4001":
                    errorDescription = "Sorgulamada kullanılan variant’ın Check Counter yetkisi yok ";
                    break;
                case "-4002":
                    errorDescription = "Variant, sorgulamaya yetkisi olmayan Sanal MSISDN’i sorgulamaya çalışıyor";
                    break;
                case "-9999":
                    errorDescription = "Genel ücretlendirme hatası";
                    break;
                case "-10001":
                    errorDescription = "Yetersiz Kontör Veya Son yükleme Üzerinden 1 Sene geçmiş";
                    break;
                // The returned text itself states the allowed sending hours; no time check is made
                // here.
                case "-6400":
                    errorDescription = "Operatör Saat Kısıtı Hatası: Mesaj gönderimlerinizi 09:00-21:00 saatleri arasında yapabilirsiniz.";
                    break;


                // Codes in this group start with a digit and a hyphen and are matched as whole
                // strings, separate from the plain negative codes, so "1-103" and "-103" return
                // different descriptions.
                case "1-103":
                    errorDescription = "Sms mesajı iletilemedi.SMS servis kullanımı kısıtlanmış";
                    break;
                case "1-107":
                    errorDescription = "Sms mesajı iletilemedi.Mobil istasyon kapalı.";
                    break;
                case "1-108":
                    errorDescription = "Sms mesajı iletilemedi.Mesaj başarısız";
                    break;
                // 1-111, 1-114, 1-99 and 1-4 all return the same generic text, so once only the
                // description is kept these codes are indistinguishable.
                case "1-111":
                    errorDescription = "Sms mesajı iletilemedi.";
                    break;
                case "1-114":
                    errorDescription = "Sms mesajı iletilemedi.";
                    break;
                case "1-118":
                    errorDescription = "Sms mesajı iletilemedi.Sistem hatası.";
                    break;
                // -8000 to -8002 are plain negative codes placed among the prefixed group; they
                // match the same way as the other negative codes.
                case "-8000":
                    errorDescription = "İYS reddeti.";
                    break;
                case "-8001":
                    errorDescription = "brand_code girilmemiş.";
                    break;
                case "-8002":
                    errorDescription = "recipient_type girilmemiş.";
                    break;
                // A status phrase rather than a numeric code is also accepted; it is returned as
                // the same phrase with a period appended.
                case "Mesaj Operatöre İletildi":
                    errorDescription ="Mesaj Operatöre İletildi.";
                    break;
                case "1-99":
                    errorDescription = "Sms mesajı iletilemedi.";
                    break;
                case "1-0":
                    errorDescription = "Sms mesajı iletilemedi.Numara Turkcell Network’ünde tanımlı değil.";
                    break;

                case "1-4":
                    errorDescription = "Sms mesajı iletilemedi.";
                    break;

                // Reached by any code not listed above, as well as by null and the empty string.
                default:
                    errorDescription = "Uzak sunucudan gelen tanimsiz hata.";
                    isKnow = true;
                    break;
            }
            // The blank check keeps null, empty or whitespace input from producing a result such
            // as ": Uzak sunucudan..." with nothing before the colon; such input returns the bare
            // default text.
            if (isKnow && !String.IsNullOrWhiteSpace(errorCode))
            {
                // Only unrecognized codes reach this line, so recognized descriptions, trailing
                // spaces included, are returned without any prefix.
                errorDescription = errorCode + ": " + errorDescription;
            }
            return errorDescription;
        }
    }
}
