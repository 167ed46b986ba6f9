/*
 * Declares two plain enums, ParentObjectType and S7ValueType, whose members name kinds of parent
 * object and value types, with no logic.
 */
using System;
using S7.Net.Types;

namespace CaoProv.SIEMENS.S7NetPlus
{
    public enum ParentObjectType
    {
        Controller,
        Task,
        Robot,
        Extension,
        File
    }

    public enum S7ValueType
    {
        Bool,
        Char,
        Byte,
        Int,
        Word,
        DInt,
        DWord,
        LInt,
        LWord,
        Real,
        LReal,
        String,
        WString,
        CharArray,
        WCharArray,
    }
}
