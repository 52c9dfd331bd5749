/*
 * Lists three click gestures and is marked serializable so Unity can store a chosen value.
 */
using System;

[Serializable]
public enum ClickMode
{
    SingleClick,
    DoubleClick,
    LongPress
}
