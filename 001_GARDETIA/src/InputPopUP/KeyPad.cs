namespace GARDETIA.InputPopUP
{
    public class KeyPad
    {
        /// <summary>
        /// Palette indexes (ControlsStyle.getColor) of the striped row numbers: odd rows pale blue,
        /// even rows white.
        /// </summary>
        public enum ColorANumber
        {
            White = 0,
            PaleBlue = 9
        }
    }
}
