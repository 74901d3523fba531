namespace TELLERA.Recovery
{
    /// <summary>
    /// The processing stage of one archive chunk, by its id (a value: a copy is changed and swapped in).
    /// </summary>
    public struct ChunkProcessingStatus
    {
        public string Id { get; set; }
        public ChunkProcessingStage Stage { get; set; }
    }
}
