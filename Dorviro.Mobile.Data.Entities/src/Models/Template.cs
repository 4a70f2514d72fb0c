/*
 * Visual theme entity: a code plus strings for background images and for the colours of login,
 * modal, menu, buttons, titles, text and accents. Every value is a plain string with no length or
 * format rule here, so any format consumers need must be checked where the values are written or
 * read.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class Template : BaseModel
    {
        /// <summary>
        /// Code carries no unique constraint, so several templates may share one code.
        /// </summary>
        public string Code
        {
            get;
            set;
        }

        public string LoginBackground
        {
            get;
            set;
        }

        public string ModalBackground
        {
            get;
            set;
        }

        public string ButtonScreenColor
        {
            get;
            set;
        }

        public string ButtonModalColor
        {
            get;
            set;
        }

        public string PrincipalMenuBackground
        {
            get;
            set;
        }

        public string PrincipalMenuLine
        {
            get;
            set;
        }

        public string LineSeparatorColor
        {
            get;
            set;
        }

        public string TitleScreenColor
        {
            get;
            set;
        }

        public string TitleModalColor
        {
            get;
            set;
        }

        public string TextColor
        {
            get;
            set;
        }

        /// <summary>
        /// Theme is stored beside the individual colour fields; nothing here derives one from the
        /// other.
        /// </summary>
        public string Theme
        {
            get;
            set;
        }

        public string BackgroundColor
        {
            get;
            set;
        }

        public string AccentColor
        {
            get;
            set;
        }

        /// <summary>
        /// BackgroundImage is a separate field from LoginBackground and ModalBackground; each is
        /// read on its own.
        /// </summary>
        public string BackgroundImage
        {
            get;
            set;
        }
    }
}
