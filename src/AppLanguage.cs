/*
 * Selects the interface language from a short code and returns the matching translation for each
 * text the program shows. Callers pass German, English, Italian and Spanish texts to T, which
 * returns one of these directly. For French, Polish, Czech, Portuguese, Swedish, Dutch, Turkish,
 * Hungarian, Chinese, Japanese, Korean and Russian, T looks the text up in static tables keyed by
 * the exact English wording. French, Polish and Czech also handle messages that contain numbers,
 * names or paths: regular expressions match the English, and the sentence is rebuilt from the
 * captured parts. Setting Code also switches the UI culture, and any text without an entry comes
 * back in English.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Text.RegularExpressions;

namespace ProbeQualificationViewer;

/// <summary>Small resource layer for languages without localised WPF neutral resources.</summary>
internal static class AppLanguage
{
    /// <summary>
    /// Table for seven languages. Each value is a tuple in the fixed order Portuguese, Swedish,
    /// Dutch, Turkish, Hungarian, Chinese, Japanese, and TranslateAdditional picks the element for
    /// the current Code. Keys use ordinal comparison, so case, spacing and trailing colons must
    /// match the English argument of T exactly; "File:" and "Files:" are separate entries. An index
    /// initializer overwrites a repeated key instead of throwing, so a duplicate key would silently
    /// keep the later tuple. Startup-argument, parser and date-pattern texts have no entries here
    /// and return in English.
    /// </summary>
    private static readonly Dictionary<string, (string Pt, string Sv, string Nl, string Tr, string Hu, string Zh, string Ja)> AdditionalTranslations =
        new(StringComparer.Ordinal)
        {
            ["Probe qualification results"] = ("Resultados da qualificação das sondas", "Mätspetsarnas kvalificeringsresultat", "Kwalificatieresultaten van tasters", "Prob kalifikasyon sonuçları", "Tapintó-minősítési eredmények", "测头标定结果", "プローブ認定結果"),
            ["Settings"] = ("Definições", "Inställningar", "Instellingen", "Ayarlar", "Beállítások", "设置", "設定"),
            ["Help"] = ("Ajuda", "Hjälp", "Help", "Yardım", "Súgó", "帮助", "ヘルプ"),
            ["Open release notes..."] = ("Abrir notas de versão...", "Öppna versionsinformation...", "Releaseopmerkingen openen...", "Sürüm notlarını aç...", "Kiadási megjegyzések megnyitása...", "打开发行说明...", "リリースノートを開く..."),
            ["Open user manual..."] = ("Abrir o manual do utilizador...", "Öppna användarhandboken...", "Gebruikershandleiding openen...", "Kullanım kılavuzunu aç...", "Felhasználói kézikönyv megnyitása...", "打开用户手册...", "ユーザーマニュアルを開く..."),
            ["About..."] = ("Acerca de...", "Om...", "Over...", "Hakkında...", "Névjegy...", "关于...", "バージョン情報..."),
            ["Language"] = ("Idioma", "Språk", "Taal", "Dil", "Nyelv", "语言", "言語"),
            ["Configure columns..."] = ("Configurar colunas...", "Konfigurera kolumner...", "Kolommen instellen...", "Sütunları yapılandır...", "Oszlopok beállítása...", "配置列...", "列を設定..."),
            ["File:"] = ("Ficheiro:", "Fil:", "Bestand:", "Dosya:", "Fájl:", "文件：", "ファイル："),
            ["Files:"] = ("Ficheiros:", "Filer:", "Bestanden:", "Dosyalar:", "Fájlok:", "文件：", "ファイル："),
            ["Browse..."] = ("Procurar...", "Bläddra...", "Bladeren...", "Göz at...", "Tallózás...", "浏览...", "参照..."),
            ["Field separator:"] = ("Separador de campos:", "Fältavgränsare:", "Veldscheidingsteken:", "Alan ayırıcı:", "Mezőelválasztó:", "字段分隔符：", "フィールド区切り："),
            ["Decimal separator:"] = ("Separador decimal:", "Decimaltecken:", "Decimaalteken:", "Ondalık ayırıcı:", "Tizedesjel:", "小数分隔符：", "小数点記号："),
            ["Import"] = ("Importar", "Importera", "Importeren", "İçe aktar", "Importálás", "导入", "インポート"),
            ["Filter"] = ("Filtro", "Filter", "Filter", "Filtre", "Szűrő", "筛选", "フィルター"),
            ["Date range:"] = ("Intervalo de datas:", "Datumintervall:", "Datumbereik:", "Tarih aralığı:", "Dátumtartomány:", "日期范围：", "日付範囲："),
            ["Weeks:"] = ("Semanas:", "Veckor:", "Weken:", "Hafta:", "Hét:", "周：", "週："),
            ["PDF paper size:"] = ("Tamanho do papel PDF:", "Pappersstorlek för PDF:", "PDF-papierformaat:", "PDF kâğıt boyutu:", "PDF-papírméret:", "PDF纸张大小：", "PDF用紙サイズ："),
            ["PDF grouping:"] = ("Agrupamento do PDF:", "PDF-gruppering:", "PDF-groepering:", "PDF gruplandırma:", "PDF-csoportosítás:", "PDF分组：", "PDFグループ化："),
            ["PDF threshold highlighting:"] = ("Realce de limites no PDF:", "Gränsmarkering i PDF:", "Drempelmarkering in PDF:", "PDF eşik vurgulaması:", "PDF-határérték kiemelése:", "PDF阈值高亮：", "PDFしきい値の強調表示："),
            ["Date format:"] = ("Formato da data:", "Datumformat:", "Datumformaat:", "Tarih biçimi:", "Dátumformátum:", "日期格式：", "日付形式："),
            ["Time format:"] = ("Formato da hora:", "Tidsformat:", "Tijdnotatie:", "Saat biçimi:", "Időformátum:", "时间格式：", "時刻形式："),
            ["Decimal places:"] = ("Casas decimais:", "Decimaler:", "Decimalen:", "Ondalık basamak:", "Tizedesjegyek:", "小数位数：", "小数点以下の桁数："),
            ["Combine table and trend in one PDF"] = ("Combinar tabela e tendência num único PDF", "Kombinera tabell och trend i en PDF", "Tabel en trend combineren in één PDF", "Tablo ve eğilimi tek PDF'de birleştir", "Táblázat és trend egy PDF-be egyesítése", "将表格和趋势合并到一个PDF中", "表と傾向を1つのPDFにまとめる"),
            ["Save as PDF..."] = ("Guardar como PDF...", "Spara som PDF...", "Opslaan als PDF...", "PDF olarak kaydet...", "Mentés PDF-ként...", "另存为PDF...", "PDFとして保存..."),
            ["Semicolon (;)"] = ("Ponto e vírgula (;)", "Semikolon (;)", "Puntkomma (;)", "Noktalı virgül (;)", "Pontosvessző (;)", "分号（;）", "セミコロン（;）"),
            ["Comma (,)"] = ("Vírgula (,)", "Komma (,)", "Komma (,)", "Virgül (,)", "Vessző (,)", "逗号（,）", "カンマ（,）"),
            ["Tab"] = ("Tabulação", "Tabb", "Tab", "Sekme", "Tabulátor", "制表符", "タブ"),
            ["Point (.)"] = ("Ponto (.)", "Punkt (.)", "Punt (.)", "Nokta (.)", "Pont (.)", "句点（.）", "ピリオド（.）"),
            ["None"] = ("Nenhum", "Ingen", "Geen", "Yok", "Nincs", "无", "なし"),
            ["Table"] = ("Tabela", "Tabell", "Tabel", "Tablo", "Táblázat", "表格", "テーブル"),
            ["Form deviation threshold"] = ("Limite de desvio de forma", "Formavvikelsegräns", "Grens voor vormafwijking", "Form sapması eşiği", "Alakeltérés határértéke", "形状偏差阈值", "形状偏差のしきい値"),
            ["Standard deviation"] = ("Desvio padrão", "Standardavvikelse", "Standaardafwijking", "Standart sapma", "Szórás", "标准差", "標準偏差"),
            ["Form / Standard deviation"] = ("Forma / Desvio padrão", "Form / Standardavvikelse", "Vorm / Standaardafwijking", "Form / Standart sapma", "Alak / Szórás", "形状 / 标准差", "形状 / 標準偏差"),
            ["Move speed"] = ("Velocidade de movimento", "Förflyttningshastighet", "Verplaatsingssnelheid", "Hareket hızı", "Mozgási sebesség", "移动速度", "移動速度"),
            ["Retract"] = ("Retração", "Tillbakadragning", "Terugtrekken", "Geri çekme", "Visszahúzás", "回退", "退避"),
            ["Shrink elevation angle"] = ("Ângulo de elevação de redução", "Höjdvinkel för krympning", "Elevatiehoek voor verkleining", "Küçültme yükselme açısı", "Zsugorítás emelkedési szöge", "收缩仰角", "縮小仰角"),
            ["Use TRAX results if available"] = ("Utilizar resultados TRAX, se disponíveis", "Använd TRAX-resultat om tillgängliga", "TRAX-resultaten gebruiken indien beschikbaar", "Varsa TRAX sonuçlarını kullan", "TRAX-eredmények használata, ha elérhetők", "如有TRAX结果则使用", "TRAXの結果があれば使用する"),
            ["Standard deviation threshold"] = ("Limite do desvio padrão", "Standardavvikelsegräns", "Drempel voor standaardafwijking", "Standart sapma eşiği", "Szórási határérték", "标准差阈值", "標準偏差のしきい値"),
            ["Trend"] = ("Tendência", "Trend", "Trend", "Eğilim", "Trend", "趋势", "傾向"),
            ["Probe name:"] = ("Nome da sonda:", "Mätspetsens namn:", "Tasternaam:", "Prob adı:", "Tapintó neve:", "测头名称：", "プローブ名："),
            ["Tip name:"] = ("Nome da ponta:", "Spetsens namn:", "Tipnaam:", "Uç adı:", "Tapintócsúcs neve:", "测针名称：", "スタイラス名："),
            ["Trend PDF scope:"] = ("Âmbito do PDF de tendência:", "Trendrapportens omfattning:", "Bereik van trend-PDF:", "Eğilim PDF kapsamı:", "Trend-PDF hatóköre:", "趋势PDF范围：", "傾向PDFの範囲："),
            ["Current probe and tip"] = ("Sonda e ponta atuais", "Aktuell mätspets och spets", "Huidige taster en tip", "Geçerli prob ve uç", "Aktuális tapintó és csúcs", "当前测头和测针", "現在のプローブとスタイラス"),
            ["All tips of current probe"] = ("Todas as pontas da sonda atual", "Alla spetsar på aktuell mätspets", "Alle tips van de huidige taster", "Geçerli probun tüm uçları", "Az aktuális tapintó összes csúcsa", "当前测头的所有测针", "現在のプローブのすべてのスタイラス"),
            ["All probes and tips"] = ("Todas as sondas e pontas", "Alla mätspetsar och spetsar", "Alle tasters en tips", "Tüm problar ve uçlar", "Minden tapintó és csúcs", "所有测头和测针", "すべてのプローブとスタイラス"),
            ["Form"] = ("Forma", "Form", "Vorm", "Form", "Alak", "形状", "形状"),
            ["Date"] = ("Data", "Datum", "Datum", "Tarih", "Dátum", "日期", "日付"),
            ["Time"] = ("Hora", "Tid", "Tijd", "Saat", "Idő", "时间", "時刻"),
            ["TRAX results available"] = ("Resultados TRAX disponíveis", "TRAX-resultat tillgängliga", "TRAX-resultaten beschikbaar", "TRAX sonuçları mevcut", "TRAX-eredmények elérhetők", "TRAX结果可用", "TRAXの結果を利用可能"),
            ["Scanning radius deviation"] = ("Desvio do raio de varrimento", "Avvikelse för skanningsradie", "Afwijking van scanradius", "Tarama yarıçapı sapması", "Pásztázási sugáreltérés", "扫描半径偏差", "スキャン半径偏差"),
            ["Scanning standard deviation"] = ("Desvio padrão de varrimento", "Standardavvikelse för skanning", "Standaardafwijking van scan", "Tarama standart sapması", "Pásztázási szórás", "扫描标准差", "スキャン標準偏差"),
            ["No highlighting"] = ("Sem realce", "Ingen markering", "Geen markering", "Vurgulama yok", "Nincs kiemelés", "不突出显示", "強調表示なし"),
            ["Red"] = ("Vermelho", "Röd", "Rood", "Kırmızı", "Piros", "红色", "赤"),
            ["Underlined"] = ("Sublinhado", "Understruken", "Onderstreept", "Altı çizili", "Aláhúzott", "下划线", "下線"),
            ["System format"] = ("Formato do sistema", "Systemformat", "Systeemnotatie", "Sistem biçimi", "Rendszerformátum", "系统格式", "システム形式"),
            ["Seconds and fractions"] = ("Segundos e frações", "Sekunder och decimaler", "Seconden en fracties", "Saniye ve kesirler", "Másodpercek és törtrészek", "秒和小数", "秒と小数"),
            ["All"] = ("Tudo", "Alla", "Alle", "Tümü", "Mind", "全部", "すべて"),
            ["Today"] = ("Hoje", "Idag", "Vandaag", "Bugün", "Ma", "今天", "今日"),
            ["Current calendar week"] = ("Semana de calendário atual", "Aktuell kalendervecka", "Huidige kalenderweek", "Geçerli takvim haftası", "Aktuális naptári hét", "本日所在周", "今週"),
            ["Previous calendar week"] = ("Semana de calendário anterior", "Föregående kalendervecka", "Vorige kalenderweek", "Önceki takvim haftası", "Előző naptári hét", "上周", "先週"),
            ["Last X weeks"] = ("Últimas X semanas", "Senaste X veckorna", "Afgelopen X weken", "Son X hafta", "Elmúlt X hét", "最近X周", "過去X週間"),
            ["Close"] = ("Fechar", "Stäng", "Sluiten", "Kapat", "Bezárás", "关闭", "閉じる"),
            ["Configure columns"] = ("Configurar colunas", "Konfigurera kolumner", "Kolommen instellen", "Sütunları yapılandır", "Oszlopok beállítása", "配置列", "列を設定"),
            ["Select columns and use the buttons to change their order:"] = ("Selecione as colunas e utilize os botões para alterar a ordem:", "Välj kolumner och använd knapparna för att ändra ordningen:", "Selecteer kolommen en gebruik de knoppen om de volgorde te wijzigen:", "Sütunları seçin ve sıralarını değiştirmek için düğmeleri kullanın:", "Válassza ki az oszlopokat, majd a gombokkal módosítsa a sorrendjüket:", "选择列并使用按钮更改其顺序：", "列を選択し、ボタンで順序を変更してください："),
            ["Display → PDF"] = ("Apresentação → PDF", "Visning → PDF", "Weergave → PDF", "Görünüm → PDF", "Megjelenítés → PDF", "显示 → PDF", "表示 → PDF"),
            ["PDF → Display"] = ("PDF → Apresentação", "PDF → Visning", "PDF → Weergave", "PDF → Görünüm", "PDF → Megjelenítés", "PDF → 显示", "PDF → 表示"),
            ["Move up"] = ("Mover para cima", "Flytta upp", "Omhoog", "Yukarı taşı", "Fel", "上移", "上へ"),
            ["Move down"] = ("Mover para baixo", "Flytta ned", "Omlaag", "Aşağı taşı", "Le", "下移", "下へ"),
            ["Save"] = ("Guardar", "Spara", "Opslaan", "Kaydet", "Mentés", "保存", "保存"),
            ["Cancel"] = ("Cancelar", "Avbryt", "Annuleren", "İptal", "Mégse", "取消", "キャンセル"),
            ["Display"] = ("Apresentação", "Visning", "Weergave", "Görünüm", "Megjelenítés", "显示", "表示"),
            ["Select at least one column each for display and PDF."] = ("Selecione pelo menos uma coluna para a apresentação e uma para o PDF.", "Välj minst en kolumn för visning och en för PDF.", "Selecteer minstens één kolom voor de weergave en één voor PDF.", "Görünüm ve PDF için en az birer sütun seçin.", "Válasszon legalább egy oszlopot a megjelenítéshez és egyet a PDF-hez.", "显示和PDF各至少选择一列。", "表示とPDFにそれぞれ少なくとも1列を選択してください。"),
            ["A file path is required."] = ("É necessário indicar o caminho do ficheiro.", "En filsökväg krävs.", "Een bestandspad is vereist.", "Dosya yolu gereklidir.", "A fájl elérési útja kötelező.", "必须提供文件路径。", "ファイルパスが必要です。"),
            ["No data imported yet."] = ("Ainda não foram importados dados.", "Inga data har importerats ännu.", "Er zijn nog geen gegevens geïmporteerd.", "Henüz veri içe aktarılmadı.", "Még nem történt adatimportálás.", "尚未导入数据。", "データはまだインポートされていません。"),
            ["The help document was not found."] = ("O documento de ajuda não foi encontrado.", "Hjälpdokumentet hittades inte.", "Het helpdocument is niet gevonden.", "Yardım belgesi bulunamadı.", "A súgódokumentum nem található.", "未找到帮助文档。", "ヘルプドキュメントが見つかりません。"),
            ["User settings"] = ("Definições do utilizador", "Användarinställningar", "Gebruikersinstellingen", "Kullanıcı ayarları", "Felhasználói beállítások", "用户设置", "ユーザー設定"),
            ["PDF export"] = ("Exportação de PDF", "PDF-export", "PDF-export", "PDF dışa aktarma", "PDF-exportálás", "PDF导出", "PDFエクスポート"),
            ["About"] = ("Acerca", "Om", "Over", "Hakkında", "Névjegy", "关于", "バージョン情報"),
            ["Version"] = ("Versão", "Version", "Versie", "Sürüm", "Verzió", "版本", "バージョン"),
            ["Application for viewing probe qualification results."] = ("Aplicação para visualizar resultados de qualificação de sondas.", "Program för visning av mätspetsars kvalificeringsresultat.", "Toepassing voor het bekijken van kwalificatieresultaten van tasters.", "Prob kalifikasyon sonuçlarını görüntüleme uygulaması.", "Alkalmazás tapintó-minősítési eredmények megtekintéséhez.", "用于查看测头标定结果的应用程序。", "プローブ認定結果を表示するアプリケーションです。"),
            ["Framework:"] = ("Plataforma:", "Ramverk:", "Framework:", "Çerçeve:", "Keretprogram:", "框架：", "フレームワーク："),
            ["External assemblies:"] = ("Assemblagens externas:", "Externa sammansättningar:", "Externe assembly's:", "Harici derlemeler:", "Külső szerelvények:", "外部程序集：", "外部アセンブリ："),
            ["Select a probe and tip to display their trend."] = ("Selecione uma sonda e uma ponta para visualizar a tendência.", "Välj en mätspets och spets för att visa trenden.", "Selecteer een taster en tip om de trend weer te geven.", "Eğilimi görüntülemek için bir prob ve uç seçin.", "Válasszon tapintót és csúcsot a trend megjelenítéséhez.", "选择测头和测针以显示趋势。", "傾向を表示するにはプローブとスタイラスを選択してください。"),
            ["At least two records are required for a trend."] = ("São necessários pelo menos dois registos para uma tendência.", "Minst två poster krävs för en trend.", "Voor een trend zijn minstens twee records vereist.", "Eğilim için en az iki kayıt gereklidir.", "A trendhez legalább két rekord szükséges.", "趋势至少需要两条记录。", "傾向を表示するには少なくとも2件の記録が必要です。"),
            ["No numeric values available for this selection."] = ("Não existem valores numéricos disponíveis para esta seleção.", "Inga numeriska värden finns för det här urvalet.", "Er zijn geen numerieke waarden beschikbaar voor deze selectie.", "Bu seçim için sayısal değer yok.", "Ehhez a kijelöléshez nem állnak rendelkezésre számértékek.", "此选择没有可用的数值。", "この選択項目に利用可能な数値はありません。"),
            ["The file could not be imported:"] = ("Não foi possível importar o ficheiro:", "Filen kunde inte importeras:", "Het bestand kon niet worden geïmporteerd:", "Dosya içe aktarılamadı:", "A fájl nem importálható:", "无法导入文件：", "ファイルをインポートできませんでした："),
            ["Import failed"] = ("Falha na importação", "Importen misslyckades", "Importeren mislukt", "İçe aktarma başarısız", "Az importálás nem sikerült", "导入失败", "インポートに失敗しました"),
            ["PDF export failed"] = ("Falha na exportação de PDF", "PDF-exporten misslyckades", "PDF-export mislukt", "PDF dışa aktarma başarısız", "A PDF-exportálás nem sikerült", "PDF导出失败", "PDFエクスポートに失敗しました"),
            ["PDF saved:"] = ("PDF guardado:", "PDF sparad:", "PDF opgeslagen:", "PDF kaydedildi:", "PDF mentve:", "PDF已保存：", "PDFを保存しました："),
            ["Owner: Hexagon Metrology GmbH"] = ("Proprietário: Fabrikam Instruments Ltd", "Ägare: Fabrikam Instruments Ltd", "Eigenaar: Fabrikam Instruments Ltd", "Sahibi: Fabrikam Instruments Ltd", "Tulajdonos: Fabrikam Instruments Ltd", "所有者：Fabrikam Instruments Ltd", "所有者：Fabrikam Instruments Ltd"),
        };

    /// <summary>
    /// Looks up the English text, then chooses the tuple element for Code. For "sv", "Help" gives
    /// "Hjälp"; for "nl" it gives "Help", because the Dutch entry equals the English. A missing key
    /// returns the English input unchanged, and so does the discard arm, which T never reaches
    /// because it sends only these seven codes here. There is no pattern step, so a message such as
    /// "Imported: 5 records." stays in English for these languages.
    /// </summary>
    private static string TranslateAdditional(string english) =>
        AdditionalTranslations.TryGetValue(english, out var translation)
            ? Code switch
            {
                "pt" => translation.Pt,
                "sv" => translation.Sv,
                "nl" => translation.Nl,
                "tr" => translation.Tr,
                "hu" => translation.Hu,
                "zh" => translation.Zh,
                "ja" => translation.Ja,
                _ => english
            }
            : english;

    /// <summary>
    /// French table, separate from the tuple tables and holding more kinds of text:
    /// startup-argument errors, file-dialog filters, settings and PDF messages, parser and column
    /// validation messages, and date-pattern labels such as "YYYY-MM-DD" → "AAAA-MM-JJ". Keys that
    /// start with a space are distinct from the same words without it, and their translations keep
    /// the leading space. In the filter strings only the descriptions change; the "|" separators
    /// and wildcard patterns are copied as they are.
    /// </summary>
    private static readonly Dictionary<string, string> FrenchTranslations = new(StringComparer.Ordinal)
    {
        ["Invalid startup arguments"] = "Arguments de démarrage invalides",
        ["Missing PDF path after: "] = "Chemin PDF manquant après : ",
        ["Option specified more than once: "] = "Option indiquée plusieurs fois : ",
        ["Unknown argument: "] = "Argument inconnu : ",
        ["At least one input file is required for PDF export."] = "Au moins un fichier d'entrée est nécessaire pour l'export PDF.",
        ["--exit-after-export requires at least one PDF output."] = "--exit-after-export nécessite au moins une sortie PDF.",
        ["The PDF output paths must be different."] = "Les chemins des PDF doivent être différents.",
        ["The files' separators could not be detected consistently. Please check them and import manually."] =
            "Les séparateurs des fichiers ne sont pas reconnus de manière cohérente. Vérifiez-les et importez manuellement.",
        ["Startup PDF export failed:"] = "Échec de l'export PDF au démarrage :",
        ["File already exists: "] = "Le fichier existe déjà : ",
        ["No records are available for table export."] = "Aucun enregistrement disponible pour l'export du tableau.",
        ["No trend can be exported; at least two records and one chart value are required."] =
            "Aucune évolution exportable ; au moins deux enregistrements et une valeur sont nécessaires.",
        ["Probe-tip combinations not exported (fewer than two records or no chart values):"] =
            "Combinaisons palpeur-pointe non exportées (moins de deux enregistrements ou aucune valeur à tracer) :",

        ["Probe qualification results"] = "Résultats de qualification des palpeurs",
        ["Settings"] = "Paramètres",
        ["Help"] = "Aide",
        ["Open release notes..."] = "Ouvrir les notes de version...",
        ["Open user manual..."] = "Ouvrir le manuel d'utilisation...",
        ["About..."] = "À propos...",
        ["Language"] = "Langue",
        ["Configure columns..."] = "Configurer les colonnes...",
        ["File:"] = "Fichier :",
        ["Files:"] = "Fichiers :",
        ["Browse..."] = "Parcourir...",
        ["Field separator:"] = "Séparateur de champs :",
        ["Decimal separator:"] = "Séparateur décimal :",
        ["Import"] = "Importer",
        ["Filter"] = "Filtre",
        ["Date range:"] = "Période :",
        ["Weeks:"] = "Semaines :",
        ["PDF paper size:"] = "Format papier PDF :",
        ["PDF grouping:"] = "Regroupement PDF :",
        ["PDF threshold highlighting:"] = "Mise en évidence des seuils PDF :",
        ["Date format:"] = "Format de date :",
        ["Time format:"] = "Format d'heure :",
        ["Decimal places:"] = "Nombre de décimales :",
        ["Combine table and trend in one PDF"] = "Réunir le tableau et les tendances dans un seul PDF",
        ["Save as PDF..."] = "Enregistrer en PDF...",
        ["Semicolon (;)"] = "Point-virgule (;)",
        ["Comma (,)"] = "Virgule (,)",
        ["Tab"] = "Tabulation",
        ["Point (.)"] = "Point (.)",
        ["None"] = "Aucun",
        ["Table"] = "Tableau",
        ["Form deviation threshold"] = "Seuil d'écart de forme",
        ["Standard deviation"] = "Écart-type",
        ["Form / Standard deviation"] = "Forme / Écart-type",
        ["Move speed"] = "Vitesse de déplacement",
        ["Retract"] = "Retrait",
        ["Shrink elevation angle"] = "Angle d'élévation de contraction",
        ["Use TRAX results if available"] = "Utiliser les résultats TRAX s'ils sont disponibles",
        ["Standard deviation threshold"] = "Seuil d'écart-type",
        ["Trend"] = "Évolution",
        ["Probe name:"] = "Nom du palpeur :",
        ["Tip name:"] = "Nom de la pointe :",
        ["Trend PDF scope:"] = "Contenu du PDF d'évolution :",
        ["Current probe and tip"] = "Palpeur et pointe sélectionnés",
        ["All tips of current probe"] = "Toutes les pointes du palpeur sélectionné",
        ["All probes and tips"] = "Tous les palpeurs et pointes",
        ["No probe-tip combination has at least two records and one chart value in the selected date range."] =
            "Aucune combinaison palpeur-pointe n'a au moins deux enregistrements et une valeur à tracer dans la période sélectionnée.",
        ["Some probe-tip combinations cannot be exported because they have fewer than two records or no chart values:"] =
            "Certaines combinaisons palpeur-pointe ne peuvent pas être exportées car elles contiennent moins de deux enregistrements ou aucune valeur à tracer :",
        ["Continue with the remaining combinations?"] = "Continuer avec les autres combinaisons ?",
        ["Form"] = "Forme",
        ["Select a probe and tip to display their trend."] = "Sélectionnez un palpeur et une pointe pour afficher leur évolution.",
        ["At least two records are required for a trend."] = "Au moins deux enregistrements sont nécessaires pour afficher une évolution.",
        ["No numeric values available for this selection."] = "Aucune valeur numérique n'est disponible pour cette sélection.",
        ["Date"] = "Date",
        ["Time"] = "Heure",
        ["TRAX results available"] = "Résultats TRAX disponibles",
        ["Scanning radius deviation"] = "Écart du rayon de balayage",
        ["Scanning standard deviation"] = "Écart-type de balayage",
        ["No highlighting"] = "Aucun surlignage",
        ["Red"] = "Rouge",
        ["Underlined"] = "Souligné",
        ["System format"] = "Format système",
        ["YYYY-MM-DD"] = "AAAA-MM-JJ",
        ["DD.MM.YYYY"] = "JJ.MM.AAAA",
        ["MM/DD/YYYY"] = "MM/JJ/AAAA",
        ["Seconds and fractions"] = "Secondes et fractions",
        ["All"] = "Tout",
        ["Today"] = "Aujourd'hui",
        ["Current calendar week"] = "Semaine calendaire en cours",
        ["Previous calendar week"] = "Semaine calendaire précédente",
        ["Last X weeks"] = "Les X dernières semaines",
        ["The help document was not found."] = "Le fichier d'aide est introuvable.",
        ["The help document could not be opened. Check that a default application for .md files is configured:"] =
            "Impossible d'ouvrir le fichier d'aide. Vérifiez qu'une application par défaut est associée aux fichiers .md :",
        ["Could not open help"] = "Impossible d'ouvrir l'aide",
        ["User settings could not be loaded:"] = "Impossible de charger les paramètres utilisateur :",
        ["User settings could not be saved:"] = "Impossible d'enregistrer les paramètres utilisateur :",
        ["User settings"] = "Paramètres utilisateur",
        ["Select result file"] = "Sélectionner un fichier de résultats",
        ["Result files (*.csv;*.txt)|*.csv;*.txt|CSV files (*.csv)|*.csv|Text files (*.txt)|*.txt|All files (*.*)|*.*"] =
            "Fichiers de résultats (*.csv;*.txt)|*.csv;*.txt|Fichiers CSV (*.csv)|*.csv|Fichiers texte (*.txt)|*.txt|Tous les fichiers (*.*)|*.*",
        ["Separator detection failed"] = "Échec de la détection des séparateurs",
        ["No data imported yet."] = "Aucune donnée importée pour le moment.",
        [" Separators could not be determined with certainty. Check the selection."] = " Impossible de déterminer les séparateurs avec certitude. Vérifiez votre sélection.",
        ["Save qualification results as PDF"] = "Enregistrer les résultats de qualification en PDF",
        ["PDF files (*.pdf)|*.pdf"] = "Fichiers PDF (*.pdf)|*.pdf",
        ["The imported file must not be overwritten."] = "Le fichier importé ne doit pas être écrasé.",
        ["Replace PDF file"] = "Remplacer le fichier PDF",
        ["The file name is invalid:"] = "Le nom de fichier n'est pas valide :",
        ["PDF export failed"] = "Échec de l'exportation PDF",
        ["Created"] = "Créé",
        ["The PDF file could not be saved:"] = "Impossible d'enregistrer le fichier PDF :",
        ["PDF saved:"] = "PDF enregistré :",
        ["Open the PDF now?"] = "Ouvrir le PDF maintenant ?",
        ["PDF export"] = "Exportation PDF",
        ["The PDF file was saved, but could not be opened:"] = "Le fichier PDF a été enregistré, mais n'a pas pu être ouvert :",
        ["Could not open PDF"] = "Impossible d'ouvrir le PDF",
        ["The file could not be imported:"] = "Impossible d'importer le fichier :",
        ["Import failed"] = "Échec de l'importation",
        ["The selected files use different separators. Only files with matching separators can be imported together."] =
            "Les fichiers sélectionnés utilisent des séparateurs différents. Seuls les fichiers ayant les mêmes séparateurs peuvent être importés ensemble.",
        [" The selected files use different separators. Only files with matching separators can be imported together."] =
            " Les fichiers sélectionnés utilisent des séparateurs différents. Seuls les fichiers ayant les mêmes séparateurs peuvent être importés ensemble.",
        ["About"] = "À propos de",
        ["Version"] = "Version",
        ["Application for viewing probe qualification results."] = "Application d'affichage des résultats de qualification des palpeurs.",
        ["Framework:"] = "Framework :",
        ["External assemblies:"] = "Assemblages externes :",
        ["Owner: Hexagon Metrology GmbH"] = "Propriétaire : Fabrikam Instruments Ltd",
        ["Close"] = "Fermer",
        ["Configure columns"] = "Configurer les colonnes",
        ["Select columns and use the buttons to change their order:"] = "Sélectionnez les colonnes et utilisez les boutons pour modifier leur ordre :",
        ["Display → PDF"] = "Affichage → PDF",
        ["PDF → Display"] = "PDF → Affichage",
        ["Move up"] = "Monter",
        ["Move down"] = "Descendre",
        ["Save"] = "Enregistrer",
        ["Cancel"] = "Annuler",
        ["Display"] = "Affichage",
        ["Select at least one column each for display and PDF."] = "Sélectionnez au moins une colonne pour l'affichage et une pour le PDF.",
        ["A file path is required."] = "Un chemin de fichier est requis.",
        ["The field separator must be a comma, semicolon or tab."] = "Le séparateur de champs doit être une virgule, un point-virgule ou une tabulation.",
        ["The decimal separator must be a point or comma."] = "Le séparateur décimal doit être un point ou une virgule.",
        ["The file contains no header row."] = "Le fichier ne contient aucune ligne d'en-tête.",
        ["At least one selected PDF column must contain data."] = "Au moins une colonne PDF sélectionnée doit contenir des données.",
        ["At least one column must be selected for the PDF."] = "Sélectionnez au moins une colonne pour le PDF.",
        ["The table header does not fit on the PDF page."] = "L'en-tête du tableau ne tient pas sur la page PDF.",
        ["The title does not fit on the PDF page."] = "Le titre ne tient pas sur la page PDF.",
        ["Probe name: "] = "Nom du palpeur : ",
        ["Date: "] = "Date : ",
        ["Qualification algorithm: "] = "Algorithme de qualification : ",
    };

    /// <summary>
    /// The backing field starts as "de" without passing through the setter. Until Code is first
    /// assigned, T returns German, but the thread UI culture is left as the process set it.
    /// </summary>
    private static string _code = "de";

    /// <summary>
    /// Current language code. T and the lookup methods read it on every call, so assigning a new
    /// code changes every later translation at once, with no cache to clear.
    /// </summary>
    public static string Code
    {
        // The value is always one of the sixteen accepted codes: the field starts as "de", and the
        // setter turns every other input into "de".
        get => _code;
        // Assigning a value first normalises the code and then switches the UI culture for the
        // calling thread and as the process default. Only CurrentUICulture is set; CurrentCulture,
        // which governs number and date formatting and parsing, is not touched here.
        set
        {
            // Whitelist check. Any other value becomes "de", including null, an empty string, the
            // capitalised "EN" (the comparison is case-sensitive) or a regional name such as
            // "fr-FR". For example, assigning "FR" gives German text and a German UI culture.
            _code = value is "en" or "es" or "it" or "fr" or "pl" or "pt" or
                   "cs" or "sv" or "nl" or "tr" or "hu" or "zh" or "ja" or
                   "ko" or "ru" ? value : "de";
            // Codes without an explicit arm ("en", "es", "it", "de") are used as neutral culture
            // names, while the twelve listed codes map to a specific regional culture. For
            // example, "pt" becomes "pt-PT" and "zh" becomes "zh-CN". GetCultureInfo returns a
            // cached, read-only CultureInfo.
            var culture = CultureInfo.GetCultureInfo(_code switch
            {
                "fr" => "fr-FR",
                "pl" => "pl-PL",
                "cs" => "cs-CZ",
                "pt" => "pt-PT",
                "sv" => "sv-SE",
                "nl" => "nl-NL",
                "tr" => "tr-TR",
                "hu" => "hu-HU",
                "zh" => "zh-CN",
                "ja" => "ja-JP",
                "ko" => "ko-KR",
                "ru" => "ru-RU",
                _ => _code,
            });
            // Sets the UI culture of the current thread, so resource lookups made afterwards on
            // this thread use the chosen language.
            Thread.CurrentThread.CurrentUICulture = culture;
            // Also sets the process-wide default UI culture, which threads that do not assign
            // their own UI culture take on. The assignment above is still needed, because the
            // current thread may already have its own culture set.
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }

    /// <summary>
    /// Central entry point. For "en", "it" and "es" the supplied text is returned directly, and
    /// German is the discard arm, which only "de" can reach given the setter. Every other language
    /// uses the English argument as the lookup key and ignores the other three texts. For example,
    /// T("Hilfe", "Help", "Aiuto", "Ayuda") returns "Aide" for "fr", "도움말" for "ko" and "Pomoc" for
    /// "pl". With Code "pt", an English text that has no entry returns the English, never the
    /// German.
    /// </summary>
    public static string T(string german, string english, string italian, string spanish) => Code switch
    {
        "en" => english,
        "it" => italian,
        "es" => spanish,
        "fr" => TranslateFrench(english),
        "pl" or "cs" => TranslatePolishOrCzech(english),
        "pt" or "sv" or "nl" or "tr" or "hu" or "zh" or "ja" => TranslateAdditional(english),
        "ko" or "ru" => TranslateKoreanRussian(english),
        _ => german,
    };

    /// <summary>
    /// First tries an exact table lookup, then a fixed sequence of anchored patterns for messages
    /// that carry line numbers, counts, column names or paths. The first pattern that matches
    /// builds the French sentence from its capture groups. If nothing matches, the English text is
    /// returned unchanged.
    /// </summary>
    private static string TranslateFrench(string english)
    {
        // A table hit returns at once, so if a key were ever identical to a full templated
        // message, the dictionary entry would win over the pattern.
        if (FrenchTranslations.TryGetValue(english, out var translation))
            return translation;

        var match = Regex.Match(english, "^Line (\\d+): expected (\\d+) fields, found (\\d+)\\.$");
        // Groups 1 to 3 are the line number, the expected count and the found count, inserted in
        // that order. The French text puts a space before the colon.
        if (match.Success)
            return $"Ligne {match.Groups[1].Value} : {match.Groups[2].Value} champs attendus, {match.Groups[3].Value} trouvés.";

        // Header error with only the column index captured. "Invalid or duplicate column name in
        // column 4." becomes "Nom de colonne vide ou en double dans la colonne 4.".
        match = Regex.Match(english, "^Invalid or duplicate column name in column (\\d+)\\.$");
        // The single group is joined between the fixed French text and the final period.
        if (match.Success)
            return "Nom de colonne vide ou en double dans la colonne " + match.Groups[1].Value + ".";

        // Missing-column message. (.+) is greedy and the pattern is anchored, so the captured name
        // runs up to the last "' is missing." in the text, even if the name itself contains a
        // quote.
        match = Regex.Match(english, "^Required column '(.+)' is missing\\.$");
        // The captured column name is put back between straight single quotes unchanged, so it
        // keeps its original spelling in the French text.
        if (match.Success)
            return "La colonne obligatoire '" + match.Groups[1].Value + "' est manquante.";

        match = Regex.Match(english, "^Line (\\d+): column '(.+)' is empty\\.$");
        // Line and column are inserted in the same order as in English; only the fixed words
        // change.
        if (match.Success)
            return $"Ligne {match.Groups[1].Value} : la colonne '{match.Groups[2].Value}' est vide.";

        // Decimal-parse error with three captures: line, column and raw cell text. Both quoted
        // parts use (.+), so a message whose quoted value is empty does not match. It is then
        // tried against the later patterns and, if none match, returned in English.
        match = Regex.Match(english,
            "^Line (\\d+): invalid decimal number in column '(.+)': '(.+)'\\.$");
        if (match.Success)
            return $"Ligne {match.Groups[1].Value} : nombre décimal non valide dans la colonne '{match.Groups[2].Value}' : '{match.Groups[3].Value}'.";

        // Boolean-parse error. It has the same three-part shape as the decimal message and the
        // same need for a non-empty quoted value.
        match = Regex.Match(english,
            "^Line (\\d+): invalid Boolean value in column '(.+)': '(.+)'\\.$");
        // Only the wording changes, to "valeur booléenne non valide". Line, column and value are
        // copied in their original order.
        if (match.Success)
            return $"Ligne {match.Groups[1].Value} : valeur booléenne non valide dans la colonne '{match.Groups[2].Value}' : '{match.Groups[3].Value}'.";

        // The timestamp message names its column literally, so only the line and the raw value are
        // captured. The same message about any other column does not match here.
        match = Regex.Match(english,
            "^Line (\\d+): invalid timestamp in column 'time_stamp': '(.+)'\\.$");
        // Group 2 holds the unparsed timestamp text, copied verbatim, so the user sees exactly
        // what the file contained.
        if (match.Success)
            return $"Ligne {match.Groups[1].Value} : horodatage non valide dans la colonne 'time_stamp' : '{match.Groups[2].Value}'.";

        // "records?" accepts both the singular and the plural English form, so "Imported: 1
        // record." and "Imported: 40 records." both match. The French agreement then depends only
        // on the count.
        match = Regex.Match(english, "^Imported: (\\d+) records?\\.$");
        if (match.Success)
        {
            // The count is needed as a number only to choose singular or plural. Parsing with the
            // invariant culture keeps the current culture from affecting it.
            var records = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            // Both the noun and the participle take an "s" unless the count is exactly 1. 1 gives
            // "1 enregistrement importé.", 0 gives "0 enregistrements importés." and 3 gives "3
            // enregistrements importés.".
            return $"{records} enregistrement{(records == 1 ? "" : "s")} importé{(records == 1 ? "" : "s")}.";
        }

        // Fragment with a leading space for the count of records in the filter range. Group 1 is
        // the range text inside the parentheses and ends at the last "): " because it is greedy;
        // group 2 is the count. The range text itself is not translated: " In date range (All):
        // 7." becomes " Dans la période (All) : 7.".
        match = Regex.Match(english, "^ In date range \\((.+)\\): (\\d+)\\.$");
        // The leading space is kept in the output, so the fragment has the same spacing as its
        // English counterpart.
        if (match.Success)
            return $" Dans la période ({match.Groups[1].Value}) : {match.Groups[2].Value}.";

        // Overwrite prompt spread over three lines. \r?\n accepts both CRLF and LF breaks in the
        // input. The middle group excludes line-break characters, so the path must fit on one line
        // for the pattern to match.
        match = Regex.Match(english, "^The file already exists:\\r?\\n([^\\r\\n]+)\\r?\\nOverwrite it\\?$");
        // On a match the result is rebuilt line by line instead of being substituted in place.
        if (match.Success)
        {
            // The output uses Environment.NewLine whatever break the input had, so an LF-only
            // prompt comes back with the platform's line break.
            var newline = Environment.NewLine;
            // The captured path is placed unchanged between the French heading and the French
            // question.
            return $"Le fichier existe déjà :{newline}{match.Groups[1].Value}{newline}Voulez-vous le remplacer ?";
        }

        // Selected-file count. The English pattern has only the plural form, and the French output
        // is likewise always "fichiers sélectionnés".
        match = Regex.Match(english, "^(\\d+) files selected$");
        // The digits are copied in front of the French phrase with no conversion.
        if (match.Success)
            return match.Groups[1].Value + " fichiers sélectionnés";

        // Fragment with a leading space. " Combined from 3 files." becomes " Fusionné à partir de
        // 3 fichiers.".
        match = Regex.Match(english, "^ Combined from (\\d+) files\\.$");
        // The leading space and the final period are kept, matching the English fragment.
        if (match.Success)
            return " Fusionné à partir de " + match.Groups[1].Value + " fichiers.";

        // Fragment listing further files. " and 4 more files" becomes " et 4 autres fichiers".
        // Neither the pattern nor the result has a final period.
        match = Regex.Match(english, "^ and (\\d+) more files$");
        // The count is inserted between the two fixed French parts.
        if (match.Success)
            return " et " + match.Groups[1].Value + " autres fichiers";

        // Per-file wrapper, tried only after every other pattern has failed. Singleline lets "."
        // cross line breaks, so a multi-line inner message is captured whole. Group 1 is greedy,
        // so the file part ends at the last "': " in the whole text, not the first.
        match = Regex.Match(english, "^File '(.+)': (.*)$", RegexOptions.Singleline);
        // Only the "File" prefix and the spacing around the colon are translated. Group 2, the
        // inner message, is copied as it is and is not passed through TranslateFrench again.
        if (match.Success)
            return "Fichier '" + match.Groups[1].Value + "' : " + match.Groups[2].Value;

        // No table entry and no pattern matched, so the English text is returned, the same
        // fallback the other lookup methods use.
        return english;
    }

    [Conditional("DEBUG")]
    private static void ReportMissingTranslation(string english)
    {
    }

    /// <summary>
    /// Korean and Russian share one table of (Ko, Ru) tuples. It covers menu, filter, column,
    /// dialog and status labels but has no startup-argument, parser, file-dialog filter or
    /// date-pattern texts, so those return in English for these two languages.
    /// </summary>
    private static readonly Dictionary<string, (string Ko, string Ru)> KoreanRussianTranslations = new(StringComparer.Ordinal)
    {
        ["Probe qualification results"] = ("프로브 교정 결과", "Результаты квалификации щупов"),
        ["Settings"] = ("설정", "Настройки"),
        ["Help"] = ("도움말", "Справка"),
        ["Open release notes..."] = ("릴리스 노트 열기...", "Открыть примечания к выпуску..."),
        ["Open user manual..."] = ("사용자 설명서 열기...", "Открыть руководство пользователя..."),
        ["About..."] = ("정보...", "О программе..."),
        ["Language"] = ("언어", "Язык"),
        ["Configure columns..."] = ("열 설정...", "Настроить столбцы..."),
        ["File:"] = ("파일:", "Файл:"),
        ["Files:"] = ("파일:", "Файлы:"),
        ["Browse..."] = ("찾아보기...", "Обзор..."),
        ["Field separator:"] = ("필드 구분자:", "Разделитель полей:"),
        ["Decimal separator:"] = ("소수점 구분자:", "Десятичный разделитель:"),
        ["Import"] = ("가져오기", "Импорт"),
        ["Filter"] = ("필터", "Фильтр"),
        ["Date range:"] = ("날짜 범위:", "Диапазон дат:"),
        ["Weeks:"] = ("주:", "Недели:"),
        ["PDF paper size:"] = ("PDF 용지 크기:", "Размер страницы PDF:"),
        ["PDF grouping:"] = ("PDF 그룹화:", "Группировка PDF:"),
        ["PDF threshold highlighting:"] = ("PDF 임계값 강조:", "Выделение пороговых значений в PDF:"),
        ["Date format:"] = ("날짜 형식:", "Формат даты:"),
        ["Time format:"] = ("시간 형식:", "Формат времени:"),
        ["Decimal places:"] = ("소수 자릿수:", "Количество знаков после запятой:"),
        ["Combine table and trend in one PDF"] = ("표와 추세를 하나의 PDF로 결합", "Объединить таблицу и тренды в один PDF"),
        ["Save as PDF..."] = ("PDF로 저장...", "Сохранить как PDF..."),
        ["Semicolon (;)"] = ("세미콜론 (;)", "Точка с запятой (;)"),
        ["Comma (,)"] = ("쉼표 (,)", "Запятая (,)"),
        ["Tab"] = ("탭", "Табуляция"),
        ["Point (.)"] = ("마침표 (.)", "Точка (.)"),
        ["None"] = ("없음", "Нет"),
        ["Table"] = ("표", "Таблица"),
        ["Form deviation threshold"] = ("형상 편차 임계값", "Порог отклонения формы"),
        ["Standard deviation"] = ("표준 편차", "Стандартное отклонение"),
        ["Form / Standard deviation"] = ("형상 / 표준 편차", "Форма / стандартное отклонение"),
        ["Move speed"] = ("이동 속도", "Скорость перемещения"),
        ["Retract"] = ("후퇴", "Отвод"),
        ["Shrink elevation angle"] = ("축소 앙각", "Угол возвышения сжатия"),
        ["Use TRAX results if available"] = ("사용 가능한 경우 TRAX 결과 사용", "Использовать результаты TRAX, если доступны"),
        ["Standard deviation threshold"] = ("표준 편차 임계값", "Порог стандартного отклонения"),
        ["Trend"] = ("추세", "Тренд"),
        ["Probe name:"] = ("프로브 이름:", "Имя щупа:"),
        ["Tip name:"] = ("팁 이름:", "Имя наконечника:"),
        ["Trend PDF scope:"] = ("추세 PDF 범위:", "Объём PDF с трендом:"),
        ["Current probe and tip"] = ("현재 프로브 및 팁", "Текущий щуп и наконечник"),
        ["All tips of current probe"] = ("현재 프로브의 모든 팁", "Все наконечники текущего щупа"),
        ["All probes and tips"] = ("모든 프로브 및 팁", "Все щупы и наконечники"),
        ["Form"] = ("형상", "Форма"),
        ["Date"] = ("날짜", "Дата"),
        ["Time"] = ("시간", "Время"),
        ["TRAX results available"] = ("TRAX 결과 사용 가능", "Результаты TRAX доступны"),
        ["Scanning radius deviation"] = ("스캔 반경 편차", "Отклонение радиуса сканирования"),
        ["Scanning standard deviation"] = ("스캔 표준 편차", "Стандартное отклонение сканирования"),
        ["No highlighting"] = ("강조 표시 안 함", "Без выделения"),
        ["Red"] = ("빨간색", "Красный"),
        ["Underlined"] = ("밑줄", "Подчёркнутый"),
        ["System format"] = ("시스템 형식", "Системный формат"),
        ["Seconds and fractions"] = ("초 및 소수", "Секунды и доли секунды"),
        ["All"] = ("전체", "Все"),
        ["Today"] = ("오늘", "Сегодня"),
        ["Current calendar week"] = ("이번 주", "Текущая календарная неделя"),
        ["Previous calendar week"] = ("지난 주", "Предыдущая календарная неделя"),
        ["Last X weeks"] = ("최근 X주", "Последние X недель"),
        ["Close"] = ("닫기", "Закрыть"),
        ["Configure columns"] = ("열 설정", "Настроить столбцы"),
        ["Select columns and use the buttons to change their order:"] = ("열을 선택하고 버튼을 사용하여 순서를 변경하세요:", "Выберите столбцы и измените их порядок с помощью кнопок:"),
        ["Display → PDF"] = ("표시 → PDF", "Отображение → PDF"),
        ["PDF → Display"] = ("PDF → 표시", "PDF → отображение"),
        ["Move up"] = ("위로", "Вверх"),
        ["Move down"] = ("아래로", "Вниз"),
        ["Save"] = ("저장", "Сохранить"),
        ["Cancel"] = ("취소", "Отмена"),
        ["Display"] = ("표시", "Отображение"),
        ["Select at least one column each for display and PDF."] = ("표시와 PDF에 각각 하나 이상의 열을 선택하세요.", "Выберите не менее одного столбца для отображения и PDF."),
        ["A file path is required."] = ("파일 경로가 필요합니다.", "Необходимо указать путь к файлу."),
        ["No data imported yet."] = ("아직 가져온 데이터가 없습니다.", "Данные ещё не импортированы."),
        ["The help document was not found."] = ("도움말 문서를 찾을 수 없습니다.", "Файл справки не найден."),
        ["User settings"] = ("사용자 설정", "Пользовательские настройки"),
        ["PDF export"] = ("PDF 내보내기", "Экспорт PDF"),
        ["About"] = ("정보", "О программе"),
        ["Version"] = ("버전", "Версия"),
        ["Application for viewing probe qualification results."] = ("프로브 교정 결과를 확인하는 애플리케이션입니다.", "Приложение для просмотра результатов квалификации щупов."),
        ["Framework:"] = ("프레임워크:", "Платформа:"),
        ["External assemblies:"] = ("외부 어셈블리:", "Внешние сборки:"),
        ["Select a probe and tip to display their trend."] = ("추세를 표시할 프로브와 팁을 선택하세요.", "Выберите щуп и наконечник, чтобы отобразить тренд."),
        ["At least two records are required for a trend."] = ("추세를 표시하려면 레코드가 두 개 이상 필요합니다.", "Для отображения тренда требуется не менее двух записей."),
        ["No numeric values available for this selection."] = ("선택 항목에 사용할 수 있는 숫자 값이 없습니다.", "Для этого выбора нет числовых значений."),
        ["The file could not be imported:"] = ("파일을 가져올 수 없습니다:", "Не удалось импортировать файл:"),
        ["Import failed"] = ("가져오기 실패", "Ошибка импорта"),
        ["PDF export failed"] = ("PDF 내보내기 실패", "Ошибка экспорта PDF"),
        ["PDF saved:"] = ("PDF 저장됨:", "PDF сохранён:"),
        ["Owner: Hexagon Metrology GmbH"] = ("소유자: Fabrikam Instruments Ltd", "Владелец: Fabrikam Instruments Ltd"),
    };

    /// <summary>
    /// Any code other than "ko" reads the Russian element; T sends only "ko" and "ru" here. A
    /// missing key returns the English, and there is no pattern step, so messages with embedded
    /// numbers stay in English.
    /// </summary>
    private static string TranslateKoreanRussian(string english) =>
        KoreanRussianTranslations.TryGetValue(english, out var translation)
            ? Code == "ko" ? translation.Ko : translation.Ru
            : english;

    /// <summary>
    /// Polish and Czech share one table of (Pl, Cs) tuples. It covers the same kinds of text as the
    /// French table, including startup-argument errors, file-dialog filters, validation messages
    /// and date-pattern labels ("YYYY-MM-DD" becomes "RRRR-MM-DD" in both). Keys use ordinal
    /// comparison, so the variants with and without a leading space are separate entries.
    /// </summary>
    private static readonly Dictionary<string, (string Pl, string Cs)> PolishCzechTranslations = new(StringComparer.Ordinal)
    {
        ["Invalid startup arguments"] = ("Nieprawidłowe argumenty uruchamiania", "Neplatné argumenty spuštění"),
        ["Missing PDF path after: "] = ("Brak ścieżki PDF po: ", "Chybí cesta PDF za: "),
        ["Option specified more than once: "] = ("Opcja podana wielokrotnie: ", "Volba zadána vícekrát: "),
        ["Unknown argument: "] = ("Nieznany argument: ", "Neznámý argument: "),
        ["At least one input file is required for PDF export."] = ("Do eksportu PDF wymagany jest co najmniej jeden plik wejściowy.", "Pro export PDF je vyžadován alespoň jeden vstupní soubor."),
        ["--exit-after-export requires at least one PDF output."] = ("--exit-after-export wymaga co najmniej jednego pliku wyjściowego PDF.", "--exit-after-export vyžaduje alespoň jeden výstupní soubor PDF."),
        ["The PDF output paths must be different."] = ("Ścieżki wyjściowe PDF muszą być różne.", "Výstupní cesty PDF musí být různé."),
        ["The files' separators could not be detected consistently. Please check them and import manually."] = ("Nie udało się jednoznacznie wykryć zgodnych separatorów. Sprawdź je i zaimportuj pliki ręcznie.", "Oddělovače souborů nelze jednoznačně a shodně rozpoznat. Zkontrolujte je a importujte ručně."),
        ["Startup PDF export failed:"] = ("Eksport PDF przy uruchomieniu nie powiódł się:", "Export PDF při spuštění selhal:"),
        ["File already exists: "] = ("Plik już istnieje: ", "Soubor již existuje: "),
        ["No records are available for table export."] = ("Brak rekordów do eksportu tabeli.", "Pro export tabulky nejsou k dispozici žádné záznamy."),
        ["No trend can be exported; at least two records and one chart value are required."] = ("Nie można wyeksportować przebiegu; wymagane są co najmniej dwa rekordy i jedna wartość wykresu.", "Nelze exportovat žádný průběh; jsou nutné alespoň dva záznamy a jedna hodnota grafu."),
        ["Probe-tip combinations not exported (fewer than two records or no chart values):"] = ("Nie wyeksportowano kombinacji sonda-końcówka (mniej niż dwa rekordy lub brak wartości wykresu):", "Neexportované kombinace sondy a hrotu (méně než dva záznamy nebo žádná hodnota grafu):"),
        ["Probe qualification results"] = ("Wyniki kwalifikacji sond", "Výsledky kvalifikace snímačů"),
        ["Settings"] = ("Ustawienia", "Nastavení"),
        ["Help"] = ("Pomoc", "Nápověda"),
        ["Open release notes..."] = ("Otwórz informacje o wydaniu...", "Otevřít poznámky k vydání..."),
        ["Open user manual..."] = ("Otwórz instrukcję obsługi...", "Otevřít uživatelskou příručku..."),
        ["About..."] = ("O programie...", "O aplikaci..."),
        ["Language"] = ("Język", "Jazyk"),
        ["Configure columns..."] = ("Konfiguruj kolumny...", "Nastavit sloupce..."),
        ["File:"] = ("Plik:", "Soubor:"),
        ["Files:"] = ("Pliki:", "Soubory:"),
        ["Browse..."] = ("Przeglądaj...", "Procházet..."),
        ["Field separator:"] = ("Separator pól:", "Oddělovač polí:"),
        ["Decimal separator:"] = ("Separator dziesiętny:", "Desetinný oddělovač:"),
        ["Import"] = ("Importuj", "Importovat"),
        ["Filter"] = ("Filtr", "Filtr"),
        ["Date range:"] = ("Zakres dat:", "Období:"),
        ["Weeks:"] = ("Tygodnie:", "Týdny:"),
        ["PDF paper size:"] = ("Format papieru PDF:", "Formát papíru PDF:"),
        ["PDF grouping:"] = ("Grupowanie PDF:", "Seskupení PDF:"),
        ["PDF threshold highlighting:"] = ("Wyróżnianie przekroczeń w PDF:", "Zvýraznění překročení limitu PDF:"),
        ["Date format:"] = ("Format daty:", "Formát data:"),
        ["Time format:"] = ("Format godziny:", "Formát času:"),
        ["Decimal places:"] = ("Miejsca dziesiętne:", "Počet desetinných míst:"),
        ["Combine table and trend in one PDF"] = ("Połącz tabelę i przebieg w jednym pliku PDF", "Sloučit tabulku a trend do jednoho PDF"),
        ["Save as PDF..."] = ("Zapisz jako PDF...", "Uložit jako PDF..."),
        ["Semicolon (;)"] = ("Średnik (;)", "Středník (;)"),
        ["Comma (,)"] = ("Przecinek (,)", "Čárka (,)"),
        ["Tab"] = ("Tabulator", "Tabulátor"),
        ["Point (.)"] = ("Kropka (.)", "Tečka (.)"),
        ["None"] = ("Brak", "Žádné"),
        ["Table"] = ("Tabela", "Tabulka"),
        ["Form deviation threshold"] = ("Próg odchyłki kształtu", "Mezní odchylka tvaru"),
        ["Standard deviation"] = ("Odchylenie standardowe", "Směrodatná odchylka"),
        ["Form / Standard deviation"] = ("Kształt / Odchylenie standardowe", "Tvar / Směrodatná odchylka"),
        ["Move speed"] = ("Prędkość ruchu", "Rychlost pohybu"),
        ["Retract"] = ("Wycofanie", "Zatažení"),
        ["Shrink elevation angle"] = ("Kąt elewacji redukcji", "Úhel elevace zmenšení"),
        ["Use TRAX results if available"] = ("Użyj wyników TRAX, jeśli są dostępne", "Použít výsledky TRAX, jsou-li k dispozici"),
        ["Standard deviation threshold"] = ("Próg odchylenia standardowego", "Mezní směrodatná odchylka"),
        ["Trend"] = ("Trend", "Trend"),
        ["Probe name:"] = ("Nazwa sondy:", "Název snímače:"),
        ["Tip name:"] = ("Nazwa końcówki:", "Název hrotu:"),
        ["Trend PDF scope:"] = ("Zakres PDF trendu:", "Rozsah PDF trendu:"),
        ["Current probe and tip"] = ("Wybrana sonda i końcówka", "Vybraná sonda a hrot"),
        ["All tips of current probe"] = ("Wszystkie końcówki wybranej sondy", "Všechny hroty vybrané sondy"),
        ["All probes and tips"] = ("Wszystkie sondy i końcówki", "Všechny sondy a hroty"),
        ["No probe-tip combination has at least two records and one chart value in the selected date range."] = ("Żadna kombinacja sondy i końcówki nie ma co najmniej dwóch rekordów i jednej wartości wykresu w wybranym zakresie dat.", "Žádná kombinace sondy a hrotu nemá ve vybraném období alespoň dva záznamy a jednu hodnotu pro graf."),
        ["Some probe-tip combinations cannot be exported because they have fewer than two records or no chart values:"] = ("Niektórych kombinacji sondy i końcówki nie można wyeksportować z powodu mniej niż dwóch rekordów lub braku wartości do wykresu:", "Některé kombinace sondy a hrotu nelze exportovat, protože mají méně než dva záznamy nebo žádné hodnoty pro graf:"),
        ["Continue with the remaining combinations?"] = ("Kontynuować z pozostałymi kombinacjami?", "Pokračovat s ostatními kombinacemi?"),
        ["Form"] = ("Kształt", "Tvar"),
        ["Select a probe and tip to display their trend."] = ("Wybierz sondę i końcówkę, aby wyświetlić ich przebieg.", "Vyberte snímač a hrot pro zobrazení jejich průběhu."),
        ["At least two records are required for a trend."] = ("Do wyświetlenia przebiegu wymagane są co najmniej dwa rekordy.", "Pro zobrazení průběhu jsou vyžadovány alespoň dva záznamy."),
        ["No numeric values available for this selection."] = ("Brak wartości liczbowych dla tego wyboru.", "Pro tento výběr nejsou k dispozici žádné číselné hodnoty."),
        ["Date"] = ("Data", "Datum"),
        ["Time"] = ("Godzina", "Čas"),
        ["TRAX results available"] = ("Dostępne wyniki TRAX", "Výsledky TRAX k dispozici"),
        ["Scanning radius deviation"] = ("Odchyłka promienia skanowania", "Odchylka poloměru skenování"),
        ["Scanning standard deviation"] = ("Odchylenie standardowe skanowania", "Směrodatná odchylka skenování"),
        ["No highlighting"] = ("Bez wyróżnienia", "Bez zvýraznění"),
        ["Red"] = ("Czerwony", "Červeně"),
        ["Underlined"] = ("Podkreślenie", "Podtrženě"),
        ["System format"] = ("Format systemowy", "Systémový formát"),
        ["YYYY-MM-DD"] = ("RRRR-MM-DD", "RRRR-MM-DD"),
        ["DD.MM.YYYY"] = ("DD.MM.RRRR", "DD.MM.RRRR"),
        ["MM/DD/YYYY"] = ("MM/DD/RRRR", "MM/DD/RRRR"),
        ["Seconds and fractions"] = ("Sekundy i ułamki sekund", "Sekundy a zlomky sekund"),
        ["All"] = ("Wszystkie", "Vše"),
        ["Today"] = ("Dzisiaj", "Dnes"),
        ["Current calendar week"] = ("Bieżący tydzień kalendarzowy", "Aktuální kalendářní týden"),
        ["Previous calendar week"] = ("Poprzedni tydzień kalendarzowy", "Předchozí kalendářní týden"),
        ["Last X weeks"] = ("Ostatnie X tygodni", "Posledních X týdnů"),
        ["The help document was not found."] = ("Nie znaleziono dokumentu pomocy.", "Dokument nápovědy nebyl nalezen."),
        ["The help document could not be opened. Check that a default application for .md files is configured:"] = ("Nie można otworzyć dokumentu pomocy. Sprawdź, czy ustawiono domyślną aplikację dla plików .md:", "Dokument nápovědy nelze otevřít. Zkontrolujte, zda je nastavena výchozí aplikace pro soubory .md:"),
        ["Could not open help"] = ("Nie można otworzyć pomocy", "Nápovědu nelze otevřít"),
        ["User settings could not be loaded:"] = ("Nie można wczytać ustawień użytkownika:", "Uživatelská nastavení nelze načíst:"),
        ["User settings could not be saved:"] = ("Nie można zapisać ustawień użytkownika:", "Uživatelská nastavení nelze uložit:"),
        ["User settings"] = ("Ustawienia użytkownika", "Uživatelská nastavení"),
        ["Select result file"] = ("Wybierz plik wyników", "Vybrat soubor s výsledky"),
        ["Result files (*.csv;*.txt)|*.csv;*.txt|CSV files (*.csv)|*.csv|Text files (*.txt)|*.txt|All files (*.*)|*.*"] = ("Pliki wyników (*.csv;*.txt)|*.csv;*.txt|Pliki CSV (*.csv)|*.csv|Pliki tekstowe (*.txt)|*.txt|Wszystkie pliki (*.*)|*.*", "Soubory s výsledky (*.csv;*.txt)|*.csv;*.txt|Soubory CSV (*.csv)|*.csv|Textové soubory (*.txt)|*.txt|Všechny soubory (*.*)|*.*"),
        ["Separator detection failed"] = ("Nie udało się rozpoznać separatorów", "Rozpoznání oddělovačů selhalo"),
        ["No data imported yet."] = ("Nie zaimportowano jeszcze danych.", "Dosud nebyla importována žádná data."),
        [" Separators could not be determined with certainty. Check the selection."] = (" Nie można jednoznacznie rozpoznać separatorów. Sprawdź wybrane ustawienia.", " Oddělovače nelze jednoznačně určit. Zkontrolujte výběr."),
        ["Save qualification results as PDF"] = ("Zapisz wyniki kwalifikacji jako PDF", "Uložit výsledky kvalifikace jako PDF"),
        ["PDF files (*.pdf)|*.pdf"] = ("Pliki PDF (*.pdf)|*.pdf", "Soubory PDF (*.pdf)|*.pdf"),
        ["The imported file must not be overwritten."] = ("Nie można nadpisać importowanego pliku.", "Importovaný soubor nesmí být přepsán."),
        ["Replace PDF file"] = ("Zastąp plik PDF", "Nahradit soubor PDF"),
        ["The file name is invalid:"] = ("Nieprawidłowa nazwa pliku:", "Neplatný název souboru:"),
        ["PDF export failed"] = ("Eksport PDF nie powiódł się", "Export PDF selhal"),
        ["Created"] = ("Utworzono", "Vytvořeno"),
        ["The PDF file could not be saved:"] = ("Nie można zapisać pliku PDF:", "Soubor PDF nelze uložit:"),
        ["PDF saved:"] = ("Zapisano PDF:", "PDF uložen:"),
        ["Open the PDF now?"] = ("Otworzyć teraz PDF?", "Otevřít PDF nyní?"),
        ["PDF export"] = ("Eksport PDF", "Export PDF"),
        ["The PDF file was saved, but could not be opened:"] = ("Plik PDF został zapisany, ale nie można go otworzyć:", "Soubor PDF byl uložen, ale nelze jej otevřít:"),
        ["Could not open PDF"] = ("Nie można otworzyć PDF", "PDF nelze otevřít"),
        ["The file could not be imported:"] = ("Nie można zaimportować pliku:", "Soubor nelze importovat:"),
        ["Import failed"] = ("Import nie powiódł się", "Import selhal"),
        ["The selected files use different separators. Only files with matching separators can be imported together."] = ("Wybrane pliki używają różnych separatorów. Można importować razem tylko pliki z takimi samymi separatorami.", "Vybrané soubory používají různé oddělovače. Společně lze importovat pouze soubory se stejnými oddělovači."),
        [" The selected files use different separators. Only files with matching separators can be imported together."] = (" Wybrane pliki używają różnych separatorów. Można importować razem tylko pliki z takimi samymi separatorami.", " Vybrané soubory používají různé oddělovače. Společně lze importovat pouze soubory se stejnými oddělovači."),
        ["About"] = ("O programie", "O aplikaci"),
        ["Version"] = ("Wersja", "Verze"),
        ["Application for viewing probe qualification results."] = ("Aplikacja do przeglądania wyników kwalifikacji sond.", "Aplikace pro zobrazení výsledků kvalifikace snímačů."),
        ["Framework:"] = ("Środowisko:", "Běhové prostředí:"),
        ["External assemblies:"] = ("Zewnętrzne zestawy:", "Externí sestavení:"),
        ["Owner: Hexagon Metrology GmbH"] = ("Właściciel: Fabrikam Instruments Ltd", "Vlastník: Fabrikam Instruments Ltd"),
        ["Close"] = ("Zamknij", "Zavřít"),
        ["Configure columns"] = ("Konfiguruj kolumny", "Nastavit sloupce"),
        ["Select columns and use the buttons to change their order:"] = ("Wybierz kolumny i użyj przycisków, aby zmienić ich kolejność:", "Vyberte sloupce a pomocí tlačítek změňte jejich pořadí:"),
        ["Display → PDF"] = ("Widok → PDF", "Zobrazení → PDF"),
        ["PDF → Display"] = ("PDF → Widok", "PDF → Zobrazení"),
        ["Move up"] = ("W górę", "Nahoru"),
        ["Move down"] = ("W dół", "Dolů"),
        ["Save"] = ("Zapisz", "Uložit"),
        ["Cancel"] = ("Anuluj", "Zrušit"),
        ["Display"] = ("Widok", "Zobrazení"),
        ["Select at least one column each for display and PDF."] = ("Wybierz co najmniej jedną kolumnę dla widoku i jedną dla PDF.", "Vyberte alespoň jeden sloupec pro zobrazení a jeden pro PDF."),
        ["A file path is required."] = ("Wymagana jest ścieżka pliku.", "Je vyžadována cesta k souboru."),
        ["The field separator must be a comma, semicolon or tab."] = ("Separatorem pól musi być przecinek, średnik lub tabulator.", "Oddělovač polí musí být čárka, středník nebo tabulátor."),
        ["The decimal separator must be a point or comma."] = ("Separatorem dziesiętnym musi być kropka lub przecinek.", "Desetinný oddělovač musí být tečka nebo čárka."),
        ["The file contains no header row."] = ("Plik nie zawiera wiersza nagłówka.", "Soubor neobsahuje řádek záhlaví."),
        ["At least one selected PDF column must contain data."] = ("Co najmniej jedna wybrana kolumna PDF musi zawierać dane.", "Alespoň jeden vybraný sloupec PDF musí obsahovat data."),
        ["At least one column must be selected for the PDF."] = ("Wybierz co najmniej jedną kolumnę dla PDF.", "Pro PDF musí být vybrán alespoň jeden sloupec."),
        ["The table header does not fit on the PDF page."] = ("Nagłówek tabeli nie mieści się na stronie PDF.", "Záhlaví tabulky se nevejde na stránku PDF."),
        ["The title does not fit on the PDF page."] = ("Tytuł nie mieści się na stronie PDF.", "Nadpis se nevejde na stránku PDF."),
        ["Probe name: "] = ("Nazwa sondy: ", "Název snímače: "),
        ["Date: "] = ("Data: ", "Datum: "),
        ["Qualification algorithm: "] = ("Algorytm kwalifikacji: ", "Kvalifikační algoritmus: "),
    };

    /// <summary>
    /// Message templates, each made of an English regex, a Polish replacement and a Czech
    /// replacement, where $1 to $3 refer to the capture groups in order. Quoted cell values use
    /// (.*), so an empty value still matches. The per-file pattern uses [\s\S]* to span line breaks
    /// without any RegexOptions. Counts are rephrased as "label: number", which avoids choosing a
    /// plural form: "Imported: 1 record." becomes "Zaimportowano rekordy: 1.". Environment.NewLine
    /// is fixed into the overwrite prompt when the array is initialised.
    /// </summary>
    private static readonly (string English, string Pl, string Cs)[] PolishCzechMessagePatterns =
    {
        ("^Line (\\d+): expected (\\d+) fields, found (\\d+)\\.$", "Wiersz $1: oczekiwano $2 pól, znaleziono $3.", "Řádek $1: očekáváno $2 polí, nalezeno $3."),
        ("^Invalid or duplicate column name in column (\\d+)\\.$", "Nieprawidłowa lub powtórzona nazwa kolumny w kolumnie $1.", "Neplatný nebo duplicitní název sloupce ve sloupci $1."),
        ("^Required column '(.+)' is missing\\.$", "Brak wymaganej kolumny '$1'.", "Chybí povinný sloupec '$1'."),
        ("^Line (\\d+): column '(.+)' is empty\\.$", "Wiersz $1: kolumna '$2' jest pusta.", "Řádek $1: sloupec '$2' je prázdný."),
        ("^Line (\\d+): invalid decimal number in column '(.+)': '(.*)'\\.$", "Wiersz $1: nieprawidłowa liczba dziesiętna w kolumnie '$2': '$3'.", "Řádek $1: neplatné desetinné číslo ve sloupci '$2': '$3'."),
        ("^Line (\\d+): invalid Boolean value in column '(.+)': '(.*)'\\.$", "Wiersz $1: nieprawidłowa wartość logiczna w kolumnie '$2': '$3'.", "Řádek $1: neplatná logická hodnota ve sloupci '$2': '$3'."),
        ("^Line (\\d+): invalid timestamp in column 'time_stamp': '(.*)'\\.$", "Wiersz $1: nieprawidłowy znacznik czasu w kolumnie 'time_stamp': '$2'.", "Řádek $1: neplatné časové razítko ve sloupci 'time_stamp': '$2'."),
        ("^Imported: (\\d+) records?\\.$", "Zaimportowano rekordy: $1.", "Počet importovaných záznamů: $1."),
        ("^ In date range \\((.+)\\): (\\d+)\\.$", " W zakresie dat ($1): $2.", " V období ($1): $2."),
        ("^The file already exists:\\r?\\n([^\\r\\n]+)\\r?\\nOverwrite it\\?$", "Plik już istnieje:" + Environment.NewLine + "$1" + Environment.NewLine + "Nadpisać go?", "Soubor již existuje:" + Environment.NewLine + "$1" + Environment.NewLine + "Přepsat jej?"),
        ("^(\\d+) files selected$", "Liczba wybranych plików: $1", "Počet vybraných souborů: $1"),
        ("^ Combined from (\\d+) files\\.$", " Liczba połączonych plików: $1.", " Počet sloučených souborů: $1."),
        ("^ and (\\d+) more files$", " i kolejne pliki: $1", " a další soubory: $1"),
        ("^File '(.+)': ([\\s\\S]*)$", "Plik '$1': $2", "Soubor '$1': $2"),
    };

    /// <summary>
    /// Uses the same order as TranslateFrench: exact lookup first, then the patterns in array
    /// order, then the unchanged English text.
    /// </summary>
    private static string TranslatePolishOrCzech(string english)
    {
        // Only "pl" selects the Polish element; "cs", the one other code T sends here, gets the
        // Czech element.
        if (PolishCzechTranslations.TryGetValue(english, out var translation))
            return Code == "pl" ? translation.Pl : translation.Cs;

        // The first pattern that matches wins. The per-file wrapper is last in the array, so it
        // only sees messages that no other pattern accepted.
        foreach (var pattern in PolishCzechMessagePatterns)
        {
            // Matching uses default options, so it is case-sensitive. In .NET, "$" also matches
            // just before a final "\n", so a message that ends in a single newline still matches
            // its pattern.
            var match = Regex.Match(english, pattern.English);
            if (match.Success)
                return match.Result(Code == "pl" ? pattern.Pl : pattern.Cs);
        }

        // Neither the table nor any pattern matched, so the caller gets the English text
        // unchanged.
        return english;
    }
}
