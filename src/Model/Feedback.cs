/*
 * Pairs a rating enum, whose explicit values run from -2 to 3, with a MessagePack-serialized
 * struct of five int fields.
 */
using MessagePack;

namespace Model
{
    public enum FeedbackType
    {
        Ignore = -2,
        Report = -1,
        Poor = 0,
        Normal = 1,
        Good = 2,
        Great = 3,
    }

    /// <summary>
    /// Passing false makes the serializer use each [Key] string as the map key, so renaming a C#
    /// field leaves the encoded form unchanged.
    /// </summary>
    [MessagePackObject(false)]
    public struct Feedback
    {
        [Key("reply")] public int Reply;
        [Key("bad")] public int Bad;
        [Key("ok")] public int Ok;
        [Key("good")] public int Good;
        [Key("great")] public int Great;
    }
}
