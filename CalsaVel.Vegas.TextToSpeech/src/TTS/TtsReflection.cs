/*
 * Builds the protobuf file descriptor for the TTS schema and keeps it for reflection. The static
 * constructor decodes an embedded base64 descriptor and binds it to one enum and ten message CLR
 * types, each with its parser and property names. It stores the result in a private field that the
 * public Descriptor property returns. Because the work runs in the static constructor, the
 * descriptor is built once, before anything in the class is first used, and every later read
 * shares that same instance.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace TTS {

  /// <summary>Holder for reflection information generated from Protos/tts.proto</summary>
  public static class TtsReflection {

    #region Descriptor
    /// <summary>File descriptor for Protos/tts.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The runtime finishes the static constructor before this getter first runs, so callers
      // never see an unbuilt value. If construction threw, each access raises
      // TypeInitializationException instead.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor, and never changed after that.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs this once and in a thread-safe way, so concurrent first readers of Descriptor
    /// cannot build the descriptor twice.
    /// </summary>
    static TtsReflection() {
      // The concatenated text is a serialized file descriptor in base64. If it does not decode,
      // the exception escapes the static constructor and the whole class becomes unusable.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChBQcm90b3MvdHRzLnByb3RvEgNUVFMigQMKC1RleHRSZXF1ZXN0EgwKBHRl",
            "eHQYASABKAkSEAoIdm9pY2VfaWQYAiABKAkSDQoFc3BlZWQYAyABKAESDQoF",
            "cGl0Y2gYBCABKAESDgoGZW5lcmd5GAUgASgBEhIKCmNodW5rX3NpemUYBiAB",
            "KAUSFgoOY2h1bmtfZGVsYXlfbXMYByABKAUSEAoIcmVhbHRpbWUYCCABKAgS",
            "GwoTY29tbWFfcGF1c2Vfc2Vjb25kcxgJIAEoARIcChRwZXJpb2RfcGF1c2Vf",
            "c2Vjb25kcxgKIAEoARIkCgh0dHNfbW9kZRgLIAEoDjISLlRUUy5UdHNFbmdp",
            "bmVUeXBlEhwKFGVsZXZlbl9sYWJzX3ZvaWNlX2lkGAwgASgJEh8KF2VsZXZl",
            "bl9sYWJzX2xhbmd1YWdlX2lkGA0gASgJEhEKCWFwaV90b2tlbhgOIAEoCRIV",
            "Cg1vdXRwdXRfZm9ybWF0GA8gASgJEhwKFGVsZXZlbl9sYWJzX21vZGVsX2lk",
            "GBAgASgJIhoKCkF1ZGlvQ2h1bmsSDAoEZGF0YRgBIAEoDCJVCg5TdGF0dXNS",
            "ZXNwb25zZRINCgVzdGFnZRgBIAEoCRIPCgdtZXNzYWdlGAIgASgJEhAKCHBy",
            "b2dyZXNzGAMgASgBEhEKCWhhc19lcnJvchgEIAEoCCJtChFUdHNTdHJlYW1S",
            "ZXNwb25zZRImCgthdWRpb19jaHVuaxgBIAEoCzIPLlRUUy5BdWRpb0NodW5r",
            "SAASJQoGc3RhdHVzGAIgASgLMhMuVFRTLlN0YXR1c1Jlc3BvbnNlSABCCQoH",
            "cGF5bG9hZCItChhFbGV2ZW5MYWJzQ2F0YWxvZ1JlcXVlc3QSEQoJYXBpX3Rv",
            "a2VuGAEgASgJIpsCChlFbGV2ZW5MYWJzQ2F0YWxvZ1Jlc3BvbnNlEhAKCGlz",
            "X3ZhbGlkGAEgASgIEhYKDmZhaWx1cmVfcmVhc29uGAIgASgJEhQKDGFjY291",
            "bnRfbmFtZRgDIAEoCRIZChFzdWJzY3JpcHRpb25fbmFtZRgEIAEoCRIUCgxj",
            "cmVkaXRzX3VzZWQYBSABKAMSFQoNY3JlZGl0c19saW1pdBgGIAEoAxIqCgls",
            "YW5ndWFnZXMYByADKAsyFy5UVFMuRWxldmVuTGFic0xhbmd1YWdlEiQKBnZv",
            "aWNlcxgIIAMoCzIULlRUUy5FbGV2ZW5MYWJzVm9pY2USJAoGbW9kZWxzGAkg",
            "AygLMhQuVFRTLkVsZXZlbkxhYnNNb2RlbCJlChJFbGV2ZW5MYWJzTGFuZ3Vh",
            "Z2USEwoLbGFuZ3VhZ2VfaWQYASABKAkSFAoMZGlzcGxheV9uYW1lGAIgASgJ",
            "EhMKC3ZvaWNlX2NvdW50GAMgASgFEg8KB2xvY2FsZXMYBCADKAkiuAEKD0Vs",
            "ZXZlbkxhYnNWb2ljZRIQCgh2b2ljZV9pZBgBIAEoCRIMCgRuYW1lGAIgASgJ",
            "Eg4KBmdlbmRlchgDIAEoCRIeChZzdXBwb3J0ZWRfbGFuZ3VhZ2VfaWRzGAQg",
            "AygJEhsKE3N1cHBvcnRlZF9tb2RlbF9pZHMYBSADKAkSOAoSdmVyaWZpZWRf",
            "bGFuZ3VhZ2VzGAYgAygLMhwuVFRTLkVsZXZlbkxhYnNWb2ljZUxhbmd1YWdl",
            "ImAKF0VsZXZlbkxhYnNWb2ljZUxhbmd1YWdlEhMKC2xhbmd1YWdlX2lkGAEg",
            "ASgJEg4KBmxvY2FsZRgCIAEoCRIQCghtb2RlbF9pZBgDIAEoCRIOCgZhY2Nl",
            "bnQYBCABKAkieQoPRWxldmVuTGFic01vZGVsEhAKCG1vZGVsX2lkGAEgASgJ",
            "EgwKBG5hbWUYAiABKAkSHQoVY2FuX2RvX3RleHRfdG9fc3BlZWNoGAMgASgI",
            "EicKH21heGltdW1fdGV4dF9sZW5ndGhfcGVyX3JlcXVlc3QYBCABKAUqNAoN",
            "VHRzRW5naW5lVHlwZRILCgdPRkZMSU5FEAASFgoSRUxFVkVOX0xBQlNfT05M",
            "SU5FEAEy3AEKDFRleHRUb1NwZWVjaBIxCgpTeW50aGVzaXplEhAuVFRTLlRl",
            "eHRSZXF1ZXN0Gg8uVFRTLkF1ZGlvQ2h1bmswARJCChRTeW50aGVzaXplV2l0",
            "aFN0YXR1cxIQLlRUUy5UZXh0UmVxdWVzdBoWLlRUUy5UdHNTdHJlYW1SZXNw",
            "b25zZTABElUKFEdldEVsZXZlbkxhYnNDYXRhbG9nEh0uVFRTLkVsZXZlbkxh",
            "YnNDYXRhbG9nUmVxdWVzdBoeLlRUUy5FbGV2ZW5MYWJzQ2F0YWxvZ1Jlc3Bv",
            "bnNlYgZwcm90bzM="));
      // The empty array means this descriptor depends on no other proto files. The first type-info
      // argument lists the generated enums, here only TtsEngineType. The nested array lists the
      // messages in the order the descriptor declares them, each with its parser and property
      // names. Those names are matched to the descriptor's fields by position, so their order must
      // follow the schema. TtsStreamResponse also names its oneof, Payload, which groups
      // AudioChunk and Status.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::TTS.TtsEngineType), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::TTS.TextRequest), global::TTS.TextRequest.Parser, new[]{ "Text", "VoiceId", "Speed", "Pitch", "Energy", "ChunkSize", "ChunkDelayMs", "Realtime", "CommaPauseSeconds", "PeriodPauseSeconds", "TtsMode", "ElevenLabsVoiceId", "ElevenLabsLanguageId", "ApiToken", "OutputFormat", "ElevenLabsModelId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TTS.AudioChunk), global::TTS.AudioChunk.Parser, new[]{ "Data" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TTS.StatusResponse), global::TTS.StatusResponse.Parser, new[]{ "Stage", "Message", "Progress", "HasError" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TTS.TtsStreamResponse), global::TTS.TtsStreamResponse.Parser, new[]{ "AudioChunk", "Status" }, new[]{ "Payload" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TTS.ElevenLabsCatalogRequest), global::TTS.ElevenLabsCatalogRequest.Parser, new[]{ "ApiToken" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TTS.ElevenLabsCatalogResponse), global::TTS.ElevenLabsCatalogResponse.Parser, new[]{ "IsValid", "FailureReason", "AccountName", "SubscriptionName", "CreditsUsed", "CreditsLimit", "Languages", "Voices", "Models" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TTS.ElevenLabsLanguage), global::TTS.ElevenLabsLanguage.Parser, new[]{ "LanguageId", "DisplayName", "VoiceCount", "Locales" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TTS.ElevenLabsVoice), global::TTS.ElevenLabsVoice.Parser, new[]{ "VoiceId", "Name", "Gender", "SupportedLanguageIds", "SupportedModelIds", "VerifiedLanguages" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TTS.ElevenLabsVoiceLanguage), global::TTS.ElevenLabsVoiceLanguage.Parser, new[]{ "LanguageId", "Locale", "ModelId", "Accent" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TTS.ElevenLabsModel), global::TTS.ElevenLabsModel.Parser, new[]{ "ModelId", "Name", "CanDoTextToSpeech", "MaximumTextLengthPerRequest" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
