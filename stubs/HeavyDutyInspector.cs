// Stand-in for the HeavyDutyInspector editor attributes: they only decorate fields in the
// inspector and have no behaviour here.
using System;

namespace HeavyDutyInspector
{
    public enum CommentType
    {
        Info,
        Warning
    }

    public enum Style
    {
        Box,
        Line
    }

    public enum Alignment
    {
        Center
    }

    public enum ColorEnum
    {
        White,
        Blue,
        Red,
        Green,
        Yellow,
        Magenta
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CommentAttribute : Attribute
    {
        /// <summary>
        /// Arguments are discarded here; the plug-in's attribute keeps them for its inspector
        /// drawer.
        /// </summary>
        public CommentAttribute(string comment, CommentType type = CommentType.Info)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ComplexHeaderAttribute : Attribute
    {
        public ComplexHeaderAttribute(string text, Style style, Alignment textAlignment, ColorEnum textColor, ColorEnum backgroundColor)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ReorderableArrayAttribute : Attribute
    {
        public ReorderableArrayAttribute(bool useDefaultComponentDrawer)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ReorderableListAttribute : Attribute
    {
        public ReorderableListAttribute(bool useDefaultComponentDrawer)
        {
        }
    }
}
