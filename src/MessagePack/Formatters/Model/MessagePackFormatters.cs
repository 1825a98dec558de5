/*
 * Converts four model types to and from MessagePack maps keyed by short strings, with one
 * formatter per type. Each formatter builds two parallel tables in its constructor: a lookup from
 * key string to a small integer, and the pre-encoded key bytes that Serialize copies out directly.
 * Serialize writes the properties in table order, putting each key before its value and summing
 * the byte counts. Deserialize accepts keys in any order, dispatches on the looked-up integer and
 * skips keys it does not know. Strings, arrays, collections and the nested user-data sections are
 * handed to whatever formatter the resolver supplies.
 */
#pragma warning disable 219
#pragma warning disable 168

namespace MessagePack.Formatters.Model {
    using System;
    using System.Collections.Generic;
    using MessagePack;

    /// <summary>
    /// Writes a LangUser as a three-entry map and reads it back. Unlike the other formatters here,
    /// its Deserialize treats a nil at the read position as an error rather than returning null.
    /// </summary>
    public sealed class LangUserFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Model.LangUser>
    {
        /// <summary>
        /// Maps each wire key to the case number used by the switch in Deserialize. These numbers
        /// must match both the case labels and the positions in ____stringByteKeys, or values are
        /// stored into the wrong property.
        /// </summary>
        readonly global::MessagePack.Internal.AutomataDictionary ____keyMapping;
        /// <summary>
        /// Holds each key already encoded as a complete MessagePack string element, so Serialize
        /// can copy it with WriteRaw instead of encoding it on every call. Index i here is the key
        /// that maps to i in ____keyMapping.
        /// </summary>
        readonly byte[][] ____stringByteKeys;

        /// <summary>
        /// Builds both tables once per formatter instance; Serialize and Deserialize only read them
        /// afterwards.
        /// </summary>
        public LangUserFormatter()
        {
            // The integer given to each key is its case label: nickname is 0, score is 1 and
            // nameCC is 2.
            this.____keyMapping = new global::MessagePack.Internal.AutomataDictionary()
            {
                { "nickname", 0 },
                { "score", 1 },
                { "nameCC", 2 },
            };

            // The entries are in the same order as the mapping, so ____stringByteKeys[2] is the
            // encoded form of nameCC.
            this.____stringByteKeys = new byte[][]
            {
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("nickname"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("score"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("nameCC"),
            };
        }


        /// <summary>
        /// Appends value at offset and returns the number of bytes written. bytes is passed by ref
        /// because the write helpers may replace it with a larger array when it runs out of room.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::Model.LangUser value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // Kept so that the return value is the length of this map alone rather than the final
            // position in the buffer.
            var startOffset = offset;
            // The count 3 must equal the number of key/value pairs written below. A MessagePack
            // fixmap stores counts from 0 to 15 inside its single header byte, so this header
            // takes exactly one byte.
            offset += global::MessagePack.MessagePackBinary.WriteFixedMapHeaderUnsafe(ref bytes, offset, 3);
            // Each pair is a raw key copy followed by its value. Every helper returns its own byte
            // count, and adding that count to offset makes the next write start directly after it.
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[0]);
            // The nickname goes through the resolver's string formatter, which decides how a null
            // nickname is encoded.
            offset += formatterResolver.GetFormatterWithVerify<string>().Serialize(ref bytes, offset, value.Nickname, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[1]);
            // WriteInt32 picks the shortest integer encoding for the value, so its returned length
            // varies with Score: 5 takes one byte and 1000 takes three.
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.Score);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[2]);
            // The NameChangeCount property is stored under the key nameCC.
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.NameChangeCount);
            // Example: the header byte plus the three keys ("nickname" 9 bytes, "score" 6,
            // "nameCC" 7) already come to 23 bytes before any value is written.
            return offset - startOffset;
        }

        /// <summary>
        /// Reads one map starting at offset and reports the bytes consumed through readSize. A nil
        /// at offset raises InvalidOperationException instead of producing null.
        /// </summary>
        public global::Model.LangUser Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                throw new InvalidOperationException("typecode is null, struct not supported");
            }

            var startOffset = offset;
            // length is the entry count from the map header, whichever header form was used;
            // readSize here covers only the header.
            var length = global::MessagePack.MessagePackBinary.ReadMapHeader(bytes, offset, out readSize);
            offset += readSize;

            // The locals start at their defaults, so a key absent from the input leaves Nickname
            // null and both numbers 0.
            string __Nickname__ = default(string);
            int __Score__ = default(int);
            int __NameChangeCount__ = default(int);

            // One iteration per key/value pair. Because each key is looked up, the pairs may
            // arrive in any order.
            for (int i = 0; i < length; i++)
            {
                // Keys must be strings. The key comes back as a byte segment, and the lookup
                // matches it without decoding it to a string.
                var stringKey = global::MessagePack.MessagePackBinary.ReadStringSegment(bytes, offset, out readSize);
                offset += readSize;
                int key;
                // An unknown key is not an error: ReadNextBlock returns the size of the whole
                // following value, nested contents included, so that value is stepped over.
                if (!this.____keyMapping.TryGetValueSafe(stringKey, out key))
                {
                    readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                }
                else
                {
                    // Every case reads its value and sets readSize to that value's length. The
                    // single offset update after the switch depends on this.
                    switch (key)
                    {
                        case 0:
                            __Nickname__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(bytes, offset, formatterResolver, out readSize);
                            break;
                        case 1:
                            __Score__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                            break;
                        case 2:
                            __NameChangeCount__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                            break;
                        default:
                            readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                            break;
                    }
                }

                // Moves past the value just read or skipped. If a key appears twice, the later
                // value overwrites the earlier one.
                offset += readSize;
            }

            // readSize now covers the header, every key and every value, and the caller adds it to
            // its own offset.
            readSize = offset - startOffset;
            // The constructor is given the decoded nickname, and the three properties are then
            // assigned from the locals.
            var ____result = new global::Model.LangUser(__Nickname__);
            ____result.Nickname = __Nickname__;
            ____result.Score = __Score__;
            ____result.NameChangeCount = __NameChangeCount__;
            return ____result;
        }
    }

    /// <summary>
    /// Writes a RemoteUserData as a twelve-entry map and reads it back. A null value is written as
    /// nil, and nil reads back as null.
    /// </summary>
    public sealed class RemoteUserDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Model.RemoteUserData>
    {
        /// <summary>
        /// Maps the twelve wire keys to case numbers 0 to 11 for the switch in Deserialize.
        /// </summary>
        readonly global::MessagePack.Internal.AutomataDictionary ____keyMapping;
        /// <summary>
        /// Holds the encoded keys in the same index order as ____keyMapping; Serialize writes them
        /// out unchanged.
        /// </summary>
        readonly byte[][] ____stringByteKeys;

        public RemoteUserDataFormatter()
        {
            // The numbers here must agree with the case labels and with the positions in
            // ____stringByteKeys. Adding a key therefore means changing both tables, the switch
            // and the map count in Serialize together.
            this.____keyMapping = new global::MessagePack.Internal.AutomataDictionary()
            {
                { "userID", 0 },
                { "langUsers", 1 },
                { "bg", 2 },
                { "avatar", 3 },
                { "hc", 4 },
                { "sc", 5 },
                { "xp", 6 },
                { "createdAt", 7 },
                { "loginAt", 8 },
                { "purchases", 9 },
                { "letterCount", 10 },
                { "lectureCount", 11 },
            };

            this.____stringByteKeys = new byte[][]
            {
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("userID"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("langUsers"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("bg"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("avatar"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("hc"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("sc"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("xp"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("createdAt"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("loginAt"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("purchases"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("letterCount"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("lectureCount"),
            };
        }


        /// <summary>
        /// Returns the number of bytes written. A null value becomes a single nil byte, which
        /// Deserialize turns back into null.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::Model.RemoteUserData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                // Nil is one byte, so the returned count still lets the caller advance its offset
                // correctly.
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The count 12 must equal the number of pairs written below. Since 12 is within the
            // fixmap range of 0 to 15, the header is one byte.
            offset += global::MessagePack.MessagePackBinary.WriteFixedMapHeaderUnsafe(ref bytes, offset, 12);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[0]);
            // UserID is written through the resolver's string formatter, which decides how a null
            // string is encoded.
            offset += formatterResolver.GetFormatterWithVerify<string>().Serialize(ref bytes, offset, value.UserID, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[1]);
            // LangUsers is written by the resolver's formatter for Dictionary<string, LangUser>,
            // which in turn needs a formatter for the LangUser values.
            offset += formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<string, global::Model.LangUser>>().Serialize(ref bytes, offset, value.LangUsers, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[2]);
            // The integer fields use WriteInt32's shortest encoding, so each one takes between one
            // and five bytes depending on its value.
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.BG);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[3]);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.Avatar);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[4]);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.Hc);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[5]);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.Sc);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[6]);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.XP);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[7]);
            // CreatedAt and LoginAt are longs written with WriteInt64, which also picks the
            // shortest form; a positive value above 4294967295 takes nine bytes.
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.CreatedAt);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[8]);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.LoginAt);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[9]);
            // Purchases goes through the resolver's int[] formatter, so how a null array is
            // written is decided there.
            offset += formatterResolver.GetFormatterWithVerify<int[]>().Serialize(ref bytes, offset, value.Purchases, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[10]);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.LetterCount);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[11]);
            // LectureCount is the twelfth pair, matching the count given in the header.
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.LectureCount);
            return offset - startOffset;
        }

        /// <summary>
        /// Returns null for a nil at offset. Otherwise it reads a map whose keys may come in any
        /// order and fills in the properties whose keys it recognises.
        /// </summary>
        public global::Model.RemoteUserData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // Nil is a single byte, so reporting 1 lets the caller step over it.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // Only the entry count is needed; readSize is the header's length and is consumed on
            // the next line.
            var length = global::MessagePack.MessagePackBinary.ReadMapHeader(bytes, offset, out readSize);
            offset += readSize;

            // A missing key leaves its default: null for UserID, LangUsers and Purchases, and 0
            // for every number.
            string __UserID__ = default(string);
            global::System.Collections.Generic.Dictionary<string, global::Model.LangUser> __LangUsers__ = default(global::System.Collections.Generic.Dictionary<string, global::Model.LangUser>);
            int __BG__ = default(int);
            int __Avatar__ = default(int);
            int __Hc__ = default(int);
            int __Sc__ = default(int);
            int __XP__ = default(int);
            long __CreatedAt__ = default(long);
            long __LoginAt__ = default(long);
            int[] __Purchases__ = default(int[]);
            int __LetterCount__ = default(int);
            int __LectureCount__ = default(int);

            for (int i = 0; i < length; i++)
            {
                // Keys must be strings, read as byte segments for the lookup that follows.
                var stringKey = global::MessagePack.MessagePackBinary.ReadStringSegment(bytes, offset, out readSize);
                offset += readSize;
                int key;
                // An unrecognised key has its whole value skipped with ReadNextBlock, so data
                // carrying extra keys still reads.
                if (!this.____keyMapping.TryGetValueSafe(stringKey, out key))
                {
                    readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                }
                else
                {
                    // Each case sets readSize to the length of its value for the shared offset
                    // update after the switch.
                    switch (key)
                    {
                        case 0:
                            __UserID__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(bytes, offset, formatterResolver, out readSize);
                            break;
                        case 1:
                            // The dictionary formatter decodes each LangUser entry with whatever
                            // LangUser formatter the resolver returns.
                            __LangUsers__ = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<string, global::Model.LangUser>>().Deserialize(bytes, offset, formatterResolver, out readSize);
                            break;
                        case 2:
                            __BG__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                            break;
                        case 3:
                            __Avatar__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                            break;
                        case 4:
                            __Hc__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                            break;
                        case 5:
                            __Sc__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                            break;
                        case 6:
                            __XP__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                            break;
                        case 7:
                            // CreatedAt and LoginAt are read as 64-bit values, matching the
                            // WriteInt64 calls in Serialize.
                            __CreatedAt__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                            break;
                        case 8:
                            __LoginAt__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                            break;
                        case 9:
                            // Purchases is decoded by the resolver's int[] formatter, which
                            // reports its own length through readSize.
                            __Purchases__ = formatterResolver.GetFormatterWithVerify<int[]>().Deserialize(bytes, offset, formatterResolver, out readSize);
                            break;
                        case 10:
                            __LetterCount__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                            break;
                        case 11:
                            __LectureCount__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                            break;
                        default:
                            readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                            break;
                    }
                }

                // Advances past the value just handled. A repeated key overwrites the value read
                // earlier for it.
                offset += readSize;
            }

            // The total consumed, from the map header through the last value.
            readSize = offset - startOffset;
            // The object is built only after the whole map has been read, using the parameterless
            // constructor. Each property is then assigned once from its local.
            var ____result = new global::Model.RemoteUserData();
            ____result.UserID = __UserID__;
            ____result.LangUsers = __LangUsers__;
            ____result.BG = __BG__;
            ____result.Avatar = __Avatar__;
            ____result.Hc = __Hc__;
            ____result.Sc = __Sc__;
            ____result.XP = __XP__;
            ____result.CreatedAt = __CreatedAt__;
            ____result.LoginAt = __LoginAt__;
            ____result.Purchases = __Purchases__;
            ____result.LetterCount = __LetterCount__;
            ____result.LectureCount = __LectureCount__;
            return ____result;
        }
    }

    /// <summary>
    /// Writes a LocalUserData as a twenty-entry map and reads it back. A null value is written as
    /// nil, and nil reads back as null.
    /// </summary>
    public sealed class LocalUserDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Model.LocalUserData>
    {
        /// <summary>
        /// Maps twenty wire keys to case numbers 0 to 19 for the switch in Deserialize.
        /// </summary>
        readonly global::MessagePack.Internal.AutomataDictionary ____keyMapping;
        /// <summary>
        /// Holds the encoded keys in the same index order; Serialize copies them out directly.
        /// </summary>
        readonly byte[][] ____stringByteKeys;

        public LocalUserDataFormatter()
        {
            // Several keys are spelled differently from the properties they fill, for example
            // earnedSc for EarnedSC, adsBlock for AdsBlocked and pnIDs for PNIDs. Because the keys
            // are fixed strings here, renaming a property does not change the wire format.
            this.____keyMapping = new global::MessagePack.Internal.AutomataDictionary()
            {
                { "storyID", 0 },
                { "tuningVersion", 1 },
                { "lang", 2 },
                { "letterName", 3 },
                { "letterPaper", 4 },
                { "bg", 5 },
                { "avatar", 6 },
                { "earnedSc", 7 },
                { "earnedHc", 8 },
                { "pendingLectures", 9 },
                { "firstLaunch", 10 },
                { "replyNotification", 11 },
                { "reminderNotification", 12 },
                { "fullNotification", 13 },
                { "claimNotification", 14 },
                { "bgmVolume", 15 },
                { "adsBlock", 16 },
                { "deviceToken", 17 },
                { "tutorialFlags", 18 },
                { "pnIDs", 19 },
            };

            // The entries follow the mapping's order, so index 19 is pnIDs.
            this.____stringByteKeys = new byte[][]
            {
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("storyID"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("tuningVersion"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("lang"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("letterName"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("letterPaper"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("bg"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("avatar"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("earnedSc"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("earnedHc"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("pendingLectures"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("firstLaunch"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("replyNotification"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("reminderNotification"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("fullNotification"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("claimNotification"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("bgmVolume"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("adsBlock"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("deviceToken"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("tutorialFlags"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("pnIDs"),
            };
        }


        /// <summary>
        /// Returns the number of bytes written, or 1 for a null value written as nil.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::Model.LocalUserData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // Twenty entries exceed the fixmap limit of 15, so this uses WriteMapHeader. It picks
            // the map16 form: one type byte plus a two-byte count, three bytes in all. The
            // one-byte fixed header used by the other formatters cannot hold 20.
            offset += global::MessagePack.MessagePackBinary.WriteMapHeader(ref bytes, offset, 20);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[0]);
            // StoryID and TuningVersion are plain int32 values in the shortest encoding.
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.StoryID);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[1]);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.TuningVersion);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[2]);
            // Lang, LetterName and DeviceToken are all strings written through the resolver's
            // string formatter.
            offset += formatterResolver.GetFormatterWithVerify<string>().Serialize(ref bytes, offset, value.Lang, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[3]);
            offset += formatterResolver.GetFormatterWithVerify<string>().Serialize(ref bytes, offset, value.LetterName, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[4]);
            // LetterPaper, BG, Avatar and both earned counters are int32 values in the shortest
            // encoding, each taking one to five bytes.
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.LetterPaper);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[5]);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.BG);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[6]);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.Avatar);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[7]);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.EarnedSC);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[8]);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.EarnedHC);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[9]);
            // PendingLectures is a List<Letter> written by the resolver's list formatter, which
            // needs a Letter formatter from the same resolver.
            offset += formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Model.Letter>>().Serialize(ref bytes, offset, value.PendingLectures, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[10]);
            // Each boolean takes a single byte, because MessagePack gives true and false their own
            // one-byte codes.
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.FirstLaunch);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[11]);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.ReplyNotification);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[12]);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.ReminderNotification);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[13]);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.FullNotification);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[14]);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.ClaimNotification);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[15]);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.BGMVolume);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[16]);
            // The AdsBlocked property is stored under the key adsBlock.
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.AdsBlocked);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[17]);
            offset += formatterResolver.GetFormatterWithVerify<string>().Serialize(ref bytes, offset, value.DeviceToken, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[18]);
            // TutorialFlags is written as one int32 value, whatever bits it carries.
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.TutorialFlags);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[19]);
            // PNIDs is the last pair; the count of 20 in the header depends on exactly twenty
            // pairs being written up to this point.
            offset += formatterResolver.GetFormatterWithVerify<int[]>().Serialize(ref bytes, offset, value.PNIDs, formatterResolver);
            return offset - startOffset;
        }

        /// <summary>
        /// Returns null for a nil at offset. Otherwise it reads a map of up to twenty known keys in
        /// any order, skipping the rest.
        /// </summary>
        public global::Model.LocalUserData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // Nil is a single byte, so the caller advances by 1.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // length comes from either a fixmap or a map16 header, so input written with either
            // form reads the same way.
            var length = global::MessagePack.MessagePackBinary.ReadMapHeader(bytes, offset, out readSize);
            offset += readSize;

            // A missing key leaves its default: 0 for numbers, false for every boolean including
            // FirstLaunch, and null for the strings, the list and the array.
            int __StoryID__ = default(int);
            int __TuningVersion__ = default(int);
            string __Lang__ = default(string);
            string __LetterName__ = default(string);
            int __LetterPaper__ = default(int);
            int __BG__ = default(int);
            int __Avatar__ = default(int);
            int __EarnedSC__ = default(int);
            int __EarnedHC__ = default(int);
            global::System.Collections.Generic.List<global::Model.Letter> __PendingLectures__ = default(global::System.Collections.Generic.List<global::Model.Letter>);
            bool __FirstLaunch__ = default(bool);
            bool __ReplyNotification__ = default(bool);
            bool __ReminderNotification__ = default(bool);
            bool __FullNotification__ = default(bool);
            bool __ClaimNotification__ = default(bool);
            int __BGMVolume__ = default(int);
            bool __AdsBlocked__ = default(bool);
            string __DeviceToken__ = default(string);
            int __TutorialFlags__ = default(int);
            int[] __PNIDs__ = default(int[]);

            for (int i = 0; i < length; i++)
            {
                // Keys must be strings; each is taken as a byte segment for the lookup.
                var stringKey = global::MessagePack.MessagePackBinary.ReadStringSegment(bytes, offset, out readSize);
                offset += readSize;
                int key;
                // An unknown key has its value skipped whole by ReadNextBlock, so input containing
                // extra keys still reads.
                if (!this.____keyMapping.TryGetValueSafe(stringKey, out key))
                {
                    readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                }
                else
                {
                    // Every case sets readSize to its value's length before the shared offset
                    // update.
                    switch (key)
                    {
                        case 0:
                            __StoryID__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                            break;
                        case 1:
                            __TuningVersion__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                            break;
                        case 2:
                            __Lang__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(bytes, offset, formatterResolver, out readSize);
                            break;
                        case 3:
                            __LetterName__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(bytes, offset, formatterResolver, out readSize);
                            break;
                        case 4:
                            __LetterPaper__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                            break;
                        case 5:
                            __BG__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                            break;
                        case 6:
                            __Avatar__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                            break;
                        case 7:
                            __EarnedSC__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                            break;
                        case 8:
                            __EarnedHC__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                            break;
                        case 9:
                            // The resolver's list formatter decodes the Letter entries and reports
                            // the whole list's length through readSize.
                            __PendingLectures__ = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Model.Letter>>().Deserialize(bytes, offset, formatterResolver, out readSize);
                            break;
                        case 10:
                            // A non-boolean value under one of the boolean keys is handled by
                            // ReadBoolean rather than checked here.
                            __FirstLaunch__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                            break;
                        case 11:
                            __ReplyNotification__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                            break;
                        case 12:
                            __ReminderNotification__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                            break;
                        case 13:
                            __FullNotification__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                            break;
                        case 14:
                            __ClaimNotification__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                            break;
                        case 15:
                            __BGMVolume__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                            break;
                        case 16:
                            __AdsBlocked__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                            break;
                        case 17:
                            __DeviceToken__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(bytes, offset, formatterResolver, out readSize);
                            break;
                        case 18:
                            __TutorialFlags__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                            break;
                        case 19:
                            __PNIDs__ = formatterResolver.GetFormatterWithVerify<int[]>().Deserialize(bytes, offset, formatterResolver, out readSize);
                            break;
                        default:
                            readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                            break;
                    }
                }

                // Moves past the value just handled; a duplicated key keeps its last value.
                offset += readSize;
            }

            // The total bytes consumed, header included.
            readSize = offset - startOffset;
            // The object is constructed after the loop, and each of the twenty properties is
            // assigned once from its local.
            var ____result = new global::Model.LocalUserData();
            ____result.StoryID = __StoryID__;
            ____result.TuningVersion = __TuningVersion__;
            ____result.Lang = __Lang__;
            ____result.LetterName = __LetterName__;
            ____result.LetterPaper = __LetterPaper__;
            ____result.BG = __BG__;
            ____result.Avatar = __Avatar__;
            ____result.EarnedSC = __EarnedSC__;
            ____result.EarnedHC = __EarnedHC__;
            ____result.PendingLectures = __PendingLectures__;
            ____result.FirstLaunch = __FirstLaunch__;
            ____result.ReplyNotification = __ReplyNotification__;
            ____result.ReminderNotification = __ReminderNotification__;
            ____result.FullNotification = __FullNotification__;
            ____result.ClaimNotification = __ClaimNotification__;
            ____result.BGMVolume = __BGMVolume__;
            ____result.AdsBlocked = __AdsBlocked__;
            ____result.DeviceToken = __DeviceToken__;
            ____result.TutorialFlags = __TutorialFlags__;
            ____result.PNIDs = __PNIDs__;
            return ____result;
        }
    }

    /// <summary>
    /// Writes the top-level UserData as a four-entry map holding the local section, the remote
    /// section, a last-active time and the value stored under userID. A null value is written as
    /// nil, and nil reads back as null.
    /// </summary>
    public sealed class UserDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Model.UserData>
    {
        readonly global::MessagePack.Internal.AutomataDictionary ____keyMapping;
        readonly byte[][] ____stringByteKeys;

        public UserDataFormatter()
        {
            // The key userID fills the Hash property, so here the wire name and the property name
            // differ.
            this.____keyMapping = new global::MessagePack.Internal.AutomataDictionary()
            {
                { "local", 0 },
                { "remote", 1 },
                { "lastActiveTime", 2 },
                { "userID", 3 },
            };

            // The encoded keys are in the same order as the mapping, so index 3 is userID.
            this.____stringByteKeys = new byte[][]
            {
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("local"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("remote"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("lastActiveTime"),
                global::MessagePack.MessagePackBinary.GetEncodedStringBytes("userID"),
            };
        }


        /// <summary>
        /// Returns the bytes written. The nested sections make up most of the output, since each
        /// one is a whole map.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::Model.UserData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                // A null UserData is a single nil byte.
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // Four pairs fall within the fixmap range, so the header is one byte.
            offset += global::MessagePack.MessagePackBinary.WriteFixedMapHeaderUnsafe(ref bytes, offset, 4);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[0]);
            // Local and Remote are written by the resolver's formatters for LocalUserData and
            // RemoteUserData, which choose how a null section is encoded.
            offset += formatterResolver.GetFormatterWithVerify<global::Model.LocalUserData>().Serialize(ref bytes, offset, value.Local, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[1]);
            offset += formatterResolver.GetFormatterWithVerify<global::Model.RemoteUserData>().Serialize(ref bytes, offset, value.Remote, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[2]);
            // LastActiveTime is a long in the shortest encoding its value allows.
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.LastActiveTime);
            offset += global::MessagePack.MessagePackBinary.WriteRaw(ref bytes, offset, ____stringByteKeys[3]);
            // Hash is written under the key userID.
            offset += formatterResolver.GetFormatterWithVerify<string>().Serialize(ref bytes, offset, value.Hash, formatterResolver);
            return offset - startOffset;
        }

        /// <summary>
        /// Returns null for a nil at offset; otherwise it reads the four known keys in any order.
        /// </summary>
        public global::Model.UserData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // Nil is one byte, so readSize is 1.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // The header gives the number of pairs to read; readSize here is only the header
            // length.
            var length = global::MessagePack.MessagePackBinary.ReadMapHeader(bytes, offset, out readSize);
            offset += readSize;

            // A missing section leaves Local or Remote null, a missing time leaves 0, and a
            // missing userID leaves Hash null.
            global::Model.LocalUserData __Local__ = default(global::Model.LocalUserData);
            global::Model.RemoteUserData __Remote__ = default(global::Model.RemoteUserData);
            long __LastActiveTime__ = default(long);
            string __Hash__ = default(string);

            for (int i = 0; i < length; i++)
            {
                var stringKey = global::MessagePack.MessagePackBinary.ReadStringSegment(bytes, offset, out readSize);
                offset += readSize;
                int key;
                if (!this.____keyMapping.TryGetValueSafe(stringKey, out key))
                {
                    readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                }
                else
                {
                    switch (key)
                    {
                        case 0:
                            // The nested formatter reports its full length through readSize, so
                            // the loop resumes after the entire nested map.
                            __Local__ = formatterResolver.GetFormatterWithVerify<global::Model.LocalUserData>().Deserialize(bytes, offset, formatterResolver, out readSize);
                            break;
                        case 1:
                            __Remote__ = formatterResolver.GetFormatterWithVerify<global::Model.RemoteUserData>().Deserialize(bytes, offset, formatterResolver, out readSize);
                            break;
                        case 2:
                            __LastActiveTime__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                            break;
                        case 3:
                            // The value stored under userID is decoded into Hash.
                            __Hash__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(bytes, offset, formatterResolver, out readSize);
                            break;
                        default:
                            readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                            break;
                    }
                }

                // Moves past the value just handled; a repeated key keeps its last value.
                offset += readSize;
            }

            // The total bytes consumed, from the map header through the last value.
            readSize = offset - startOffset;
            // The object is built after the loop with the parameterless constructor, and its four
            // properties are assigned from the locals.
            var ____result = new global::Model.UserData();
            ____result.Local = __Local__;
            ____result.Remote = __Remote__;
            ____result.LastActiveTime = __LastActiveTime__;
            ____result.Hash = __Hash__;
            return ____result;
        }
    }

}

#pragma warning restore 168
#pragma warning restore 219
