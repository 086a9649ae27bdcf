namespace SyreBex.Common
{
    using System;
    using System.Runtime.Serialization;


    /// <summary>
    /// The out space exception.
    /// </summary>
    [Serializable]
    public class OutSpaceException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OutSpaceException"/> class.
        /// </summary>
        public OutSpaceException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutSpaceException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public OutSpaceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutSpaceException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="inner">The inner.</param>
        public OutSpaceException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutSpaceException"/> class.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        public OutSpaceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
