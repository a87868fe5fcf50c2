/*
 * Converts a plugin object from the source layout into an output object's shape settings. The
 * output object comes from subclasses through the abstract UldPlugin property. The constructor
 * stores the plugin as LvObject, and LvPlugin reads it back by casting. InitSettings runs the base
 * setup first, then copies rotation, anchor, shape, border, background and color values. It swaps
 * width and height for quarter-turn orientations and finally takes the document converter's
 * current ObjectIndex as the draw order.
 */
namespace LvConverter
{
    using System;
    using global::Converter;
    using static LvConstants;
    using static LvObjects;
    using Size = System.Drawing.Size;
    using Point = System.Windows.Point;

    public abstract class PluginConverter : ObjectWithDSConverter
    {
        /// <summary>
        /// LvObject is set to lvPlugin after the base constructor has run with lvObj, so the
        /// LvPlugin cast reads the plugin object.
        /// </summary>
        protected PluginConverter(ConversionContext context, Plugin_Object lvPlugin, LvObjects.Object lvObj) : base(context, lvObj) => LvObject = lvPlugin;

        public abstract OtherObject UldPlugin { get; set; }

        public Plugin_Object LvPlugin => (Plugin_Object)LvObject;

        #region Properties

        public override bool HasVariableObject => !string.IsNullOrEmpty(ConvertedVariableName);

        public override string ObjectName => LvPlugin.object_name;

        public override bool IsPrintable => LvPlugin.phantom != 1;

        protected override void InitSettings()
        {
            base.InitSettings();
            UldPlugin.ShapeSettings.Rotation = Geometry.LvOrientationToCSRotation(LvPlugin.orientation);
            UldPlugin.Location.AnchorPoint = Geometry.LvAnchrorPointToCSRotation(LvPlugin.orientation);

            UldPlugin.ShapeSettings.Shape = (ShapeSettings.EnumShape)LvPlugin.Shape;
            UldPlugin.ShapeSettings.IsPrintable = IsPrintable;
            // The source stores these flags as integers, and only the value 1 turns a setting on.
            UldPlugin.ShapeSettings.UseOutLine = LvPlugin.BorderOutline == 1;
            UldPlugin.ShapeSettings.UseBackGround = LvPlugin.UseBackground == 1;
            UldPlugin.ShapeSettings.RoundPercentX = LvPlugin.PctX;
            UldPlugin.ShapeSettings.RoundPercentY = LvPlugin.PctY;
            UldPlugin.ShapeSettings.UseBorder = LvPlugin.UseBorder == 1;
            UldPlugin.ShapeSettings.LineWidth = LvPlugin.BorderWidth;
            UldPlugin.ShapeSettings.LineDashStyle = (ShapeSettings.EnumDashStyle)LvPlugin.BorderDashStyle;
            UldPlugin.ShapeSettings.LineDashCap = (ShapeSettings.EnumCapStyle)LvPlugin.BorderDashCap;
            UldPlugin.ShapeSettings.BackPatternBackColor = Color.IntColorToRGB(LvPlugin.BackgroundBackColor);
            // The border color feeds both the line pattern back color and the fore color.
            UldPlugin.ShapeSettings.LinePatternBackColor = Color.IntColorToRGB(LvPlugin.BorderColor);
            UldPlugin.ShapeSettings.ForeColor = Color.IntColorToRGB(LvPlugin.BorderColor);
            UldPlugin.ShapeSettings.BackColor = Color.IntColorToRGB(LvPlugin.BackgroundColor);
            UldPlugin.ShapeSettings.InternalMargin = LvPlugin.InternalMargin;
            // For 90 and 270 degree orientations the stored size is swapped, so a 200 by 50 object
            // becomes 50 by 200.
            if (LvPlugin.orientation == (int)LvConstants.EnumRotation.Row90 ||
                LvPlugin.orientation == (int)LvConstants.EnumRotation.Row270)
            {
                int tmp = UldPlugin.Size.Height;
                UldPlugin.Size.Height = UldPlugin.Size.Width;
                UldPlugin.Size.Width = tmp;
            }
            UldPlugin.OrderIndex = Context.DocumentConverter.ObjectIndex;
        }
        #endregion
    }
}
