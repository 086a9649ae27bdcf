/*
 * Data shapes for feedback results: a file name and path pair, two response wrappers whose
 * responseData holds an attachment id or a problem id, and a log archive name with its url.
 */
namespace SyreBex.Model
{
    public class FileSimpleInfo
    {
        public string fileName { get; set; }
        public string filePath { get; set; }
    }

    //problemAnnexFeedback结构
    public class ProblemAnnexFeedbackModel
    {
        public AttachId          responseData{ get; set; }
        public string            responseDesc{ get; set; }
        /// <summary>
        /// responseCode is a string, so any success check compares text, not numbers.
        /// </summary>
        public string            responseCode{ get; set; }
    }

    public class AttachId
    {
        
        public string                 attachId { get; set; }
    }
    //ProblemNewFeedback结构
    public class ProblemNewFeedbackModel
    {
        public ProblemId          responseData { get; set; }
        public string            responseDesc { get; set; }
        public string            responseCode { get; set; }
    }

    public class ProblemId
    {

        public string          problemId { get; set; }
    }
    //日志压缩响应
    public class LogZipBean
    {
        public string filename { get; set; }
        public string url { get; set; }
    }
}
