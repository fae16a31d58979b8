/*
 * Declares public enums for difficulty (Normal or Hard) and nine languages; default(Language) is
 * English, value 0.
 */
using Papae;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;

namespace PaperRockScissors
{
    public enum Mode
    {
        Normal,
        Hard
    }

    public enum Language
    {
        English,
        Chinese,
        Japanese,
        Korean,
        Russian,
        French,
        German,
        Spanish,
        Portuguese,
    }
}
