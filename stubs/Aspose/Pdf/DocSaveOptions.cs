// Stand-in for Aspose.Pdf's DocSaveOptions and UnifiedSaveOptions: the options of a PDF to Word conversion
// (see Document.cs). Only the members the editor's PDF to Word conversion uses.
using System;

namespace Aspose.Pdf
{
    public class UnifiedSaveOptions
    {
        public enum ProgressEventType
        {
            TotalProgress,
            SourcePageAnalysed,
            ResultPageCreated,
            ResultPageSaved
        }

        /// <summary>
        /// One progress step: a percentage for TotalProgress, else page Value of MaxValue.
        /// </summary>
        public class ProgressEventHandlerInfo
        {
            internal ProgressEventHandlerInfo(ProgressEventType eventType, int value, int maxValue)
            {
                EventType = eventType;
                Value = value;
                MaxValue = maxValue;
            }

            public ProgressEventType EventType { get; }
            public int Value { get; }
            public int MaxValue { get; }
        }

        /// <summary>
        /// Called on the converting thread at each step.
        /// </summary>
        public Action<ProgressEventHandlerInfo> CustomProgressHandler { get; set; }

        internal void ReportProgress(ProgressEventType eventType, int value, int maxValue)
        {
            CustomProgressHandler?.Invoke(new ProgressEventHandlerInfo(eventType, value, maxValue));
        }
    }

    public class DocSaveOptions : UnifiedSaveOptions
    {
        /// <summary>
        /// Flow: the text as flowing paragraphs, one per text block, in reading order.
        /// </summary>
        public enum RecognitionMode
        {
            Flow
        }

        /// <summary>
        /// DocX is Office Open XML; Doc, the binary Word 97-2003 format, cannot be written.
        /// </summary>
        public enum DocFormat
        {
            DocX,
            Doc
        }

        public RecognitionMode Mode { get; set; }

        /// <summary>
        /// How far apart, relative to the usual gap between words, words still join into one line.
        /// </summary>
        public float RelativeHorizontalProximity { get; set; } = 3f;

        /// <summary>
        /// Lines that start with a bullet become items of a bulleted list.
        /// </summary>
        public bool RecognizeBullets { get; set; }

        public DocFormat Format { get; set; }
    }
}
