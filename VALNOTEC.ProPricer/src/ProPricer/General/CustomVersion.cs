/*
 * Serializable byte enum of eighteen custom variants. Generic comes first, so it is value 0 and
 * the default. Values follow declaration order, so inserting or reordering members changes the
 * stored numbers.
 */
using System;

namespace VALNOTEC.ProPricer.General
{
    [Serializable]
    public enum CustomVersion : byte
    {
        Generic,
        Pelnevan,
        Dow,
        Zalralia,
        SELRETOR,
        Drameno,
        WELVINEX,
        RALVOZO,
        SYRENIX,
        BRIVAVIK,
        Aldevo,
        Lear,
        ZENDAVO,
        WELVINEXAvionics,
        Pritatro,
        CalneRix,
        IBM,
        Norvevo
    }
}
