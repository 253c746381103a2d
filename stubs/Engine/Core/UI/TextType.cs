// Stand-in for the engine's TextType: the text styles; 13 fonts, and every other style name as an alias of the font that fits it.
namespace Telmetra.StarDynasties.Engine.UI
{
    public enum TextType
    {
        // The fonts (the keys of the front end's font map).
        Small10Pt,
        Medium13Pt,
        Large16Pt,
        OpenSans12_5Pt,
        OpenSans15Pt,
        OpenSansSemiBold15Pt,
        Exo2Regular24Pt,
        SignikaNegative12Pt,
        SignikaNegative14Pt,
        SignikaNegative16Pt,
        Exo2Bold22Pt,
        Exo2Bold14Pt,
        Exo2Bold18Pt,

        // Titles.
        Title = Exo2Regular24Pt,
        TitleLarge = Exo2Regular24Pt,
        TITLE = Exo2Regular24Pt,
        MAIN_MENU__TITLE_TEXT = Exo2Regular24Pt,
        HeaderLarge = Exo2Bold22Pt,
        ModalHeader = Exo2Bold22Pt,

        // Headers.
        Header = Exo2Bold18Pt,
        Header2 = Exo2Bold18Pt,
        Heading = Exo2Bold18Pt,
        SecondaryHeader = Exo2Bold18Pt,
        TitleMedium = Exo2Bold18Pt,
        Header4 = Exo2Bold14Pt,
        Header6 = Exo2Bold14Pt,
        SubHeader = Exo2Bold14Pt,
        Subhead = Exo2Bold14Pt,
        SmallHeader = Exo2Bold14Pt,

        // Body text.
        Body = OpenSans15Pt,
        Regular = OpenSans15Pt,
        Normal = OpenSans15Pt,
        NormalMedium = OpenSans15Pt,
        NormalLarge = OpenSans15Pt,
        Message = OpenSans15Pt,
        MessageDisplay = OpenSans15Pt,
        ContentText = OpenSans15Pt,
        Essays = OpenSans15Pt,
        WindowContent = OpenSans15Pt,
        Large = OpenSans15Pt,
        LargeText = OpenSans15Pt,
        P1 = OpenSans15Pt,
        Explanatory = OpenSans15Pt,
        PanelBodyFont2 = OpenSans15Pt,
        Bold = OpenSansSemiBold15Pt,

        // Small text.
        Small = OpenSans12_5Pt,
        SmallText = OpenSans12_5Pt,
        SmallList = OpenSans12_5Pt,
        ContentTextSmall = OpenSans12_5Pt,
        FineText = OpenSans12_5Pt,
        Caption = OpenSans12_5Pt,
        Tooltip = OpenSans12_5Pt,
        List = OpenSans12_5Pt,

        // Interface labels, buttons and numbers.
        Toolbar = SignikaNegative12Pt,
        MapMode = SignikaNegative12Pt,
        MapNotification = SignikaNegative12Pt,
        SmallUITextCenter = SignikaNegative12Pt,
        ActivesheetSubText = SignikaNegative12Pt,
        UIA = SignikaNegative14Pt,
        UIText = SignikaNegative14Pt,
        Label = SignikaNegative14Pt,
        LABEL = SignikaNegative14Pt,
        Numbers = SignikaNegative14Pt,
        CONTROL_BUTTON = SignikaNegative14Pt,
        PromptButtonText = SignikaNegative14Pt,
        SubtitleBodyTextLabel = SignikaNegative14Pt,
        ConversationResponse = SignikaNegative14Pt,
        ContextActionsCantActNowMessage = SignikaNegative14Pt,
        TitleButton = SignikaNegative16Pt,
        MainContent = SignikaNegative16Pt,
        Subtitle = SignikaNegative16Pt
    }
}
