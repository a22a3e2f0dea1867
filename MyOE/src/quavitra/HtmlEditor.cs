/*
 * Declares interop value types for an MSHTML-based editor: drop-effect bits, element corners,
 * coordinate systems, host UI flag bits, caret directions and double-click actions. It also
 * declares delegate shapes for navigate, paste and shortcut events and a byte-sized command status
 * scale.
 */
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing.Drawing2D;


namespace quavitra
{
    public enum DROPEFFECTS
    {
        DROPEFFECT_NONE =   0,
        DROPEFFECT_COPY =   1,
        DROPEFFECT_MOVE =   2,
        DROPEFFECT_LINK =   4,
        /// <summary>
        /// 0x80000000 is above int.MaxValue, so unchecked is needed to store it, and it becomes
        /// int.MinValue. The other members are single bits that combine with OR.
        /// </summary>
        DROPEFFECT_SCROLL = unchecked((int)0x80000000)
    }
    public enum ELEMENT_CORNER 
    {
        ELEMENT_CORNER_NONE         ,
        ELEMENT_CORNER_TOP          ,
        ELEMENT_CORNER_LEFT         ,
        ELEMENT_CORNER_BOTTOM       ,
        ELEMENT_CORNER_RIGHT        ,
        ELEMENT_CORNER_TOPLEFT      ,
        ELEMENT_CORNER_TOPRIGHT     ,
        ELEMENT_CORNER_BOTTOMLEFT   ,
        ELEMENT_CORNER_BOTTOMRIGHT  ,
        /// <summary>
        /// Corners number 0 for NONE through 8 for BOTTOMRIGHT in declaration order. The _Max
        /// member is an int.MaxValue sentinel, not a corner.
        /// </summary>
        ELEMENT_CORNER_Max = 0x7fffffff
    }   ;
    public enum COORD_SYSTEM 
    {
        /// <summary>
        /// The members take 0 to 4 in order, with GLOBAL = 0 and FRAME = 4.
        /// </summary>
        COORD_SYSTEM_GLOBAL     ,
        COORD_SYSTEM_PARENT     ,
        COORD_SYSTEM_CONTAINER  ,
        COORD_SYSTEM_CONTENT    ,
        COORD_SYSTEM_FRAME      ,
        COORD_SYSTEM_Max = 0x7fffffff
    }   ;
    /// <summary>
    /// Each member is one bit, so several flags are combined by OR into one value.
    /// </summary>
    public enum DOCHOSTUIFLAG
    {
        DIALOG =                         0x00000001,
        DISABLE_HELP_MENU =              0x00000002,
        NO3DBORDER =                     0x00000004,
        SCROLL_NO =                      0x00000008,
        DISABLE_SCRIPT_INACTIVE =        0x00000010,
        OPENNEWWIN =                     0x00000020,
        DISABLE_OFFSCREEN =              0x00000040,
        FLAT_SCROLLBAR =                 0x00000080,
        DIV_BLOCKDEFAULT =               0x00000100,
        ACTIVATE_CLIENTHIT_ONLY =        0x00000200,
        OVERRIDEBEHAVIORFACTORY =        0x00000400,
        CODEPAGELINKEDFONTS =            0x00000800,
        URL_ENCODING_DISABLE_UTF8 =      0x00001000,
        URL_ENCODING_ENABLE_UTF8 =       0x00002000,
        ENABLE_FORMS_AUTOCOMPLETE =      0x00004000,
        ENABLE_INPLACE_NAVIGATION =      0x00010000,
        IME_ENABLE_RECONVERSION =        0x00020000,
        THEME =                          0x00040000 ,
        NOTHEME =                        0x00080000,
        NOPICS =                         0x00100000,
        NO3DOUTERBORDER =                0x00200000,
        DISABLE_EDIT_NS_FIXUP =          0x00400000,
        LOCAL_MACHINE_ACCESS_CHECK =     0x00800000,
        DISABLE_UNTRUSTEDPROTOCOL =      0x01000000
    }   ;
    public enum CARET_DIRECTION
    {
        /// <summary>
        /// INDETERMINATE = 0, SAME = 1, BACKWARD = 2, FORWARD = 3; MyOEHTMLEditDesigner passes SAME
        /// when it moves the caret.
        /// </summary>
        CARET_DIRECTION_INDETERMINATE   , 
        CARET_DIRECTION_SAME            ,
        CARET_DIRECTION_BACKWARD        ,
        CARET_DIRECTION_FORWARD         ,
        CARET_DIRECTION_Max = 0x7fffffff
    }   ;
    /// <summary>
    /// These are plain int constants in a struct rather than an enum: 0, 1 and 2 each select one
    /// double-click action.
    /// </summary>
    struct DOCHOSTUIDBLCLICK
    {
        public const int DEFAULT = 0;
        public const int SHOWPROPERTIES = 0x1;
        public const int SHOWCODE = 0x2;
    }   ;

    public delegate void BeforeNavigateEventHandler(object s, BeforeNavigateEventArgs e);
    public delegate void BeforePasteHandler(object s, BeforePasteArgs e);

    /// <summary>
    /// Unlike the two delegates above, this one types its sender as HtmlEditor instead of object.
    /// </summary>
    public delegate void BeforeShortcutEventHandler(HtmlEditor h, BeforeShortcutEventArgs e);
    /// <summary>
    /// The values rise from 0 to 4, so an ordered test such as status &gt;= Enabled would also
    /// match Unknown.
    /// </summary>
    public enum CommandStatus : byte
    {
        Unsupported = 0,
        Disabled = 1,
        Enabled = 2,
        EnabledAndToggledOn = 3,
        Unknown = 4,
    }
}
