using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentFoundation.Common.Utilities
{
    /// <summary>
    ///     This class provides functionality to split a stream of any size by a given string.
    /// </summary>
    public class StreamSplitter : StreamReader
    {
        /// <summary>
        /// Characters are pulled from the file in blocks of this size, so a separator may straddle
        /// two blocks; the match state carries across refills.
        /// </summary>
        private const int BufferSize = 1024;

        private readonly char[] _buffer = new char[BufferSize];
        private readonly StringBuilder _builder = new StringBuilder();
        private readonly string _separator;
        private readonly int _separatorSize;

        private int _read;
        private int _position;
        /// <summary>
        /// Count of separator characters matched so far; they are held back from the builder until
        /// the match completes or breaks.
        /// </summary>
        private int _matchPosition;

        /// <summary>
        ///     Initializes a new instance of <see cref="StreamSplitter"/> class.
        /// </summary>
        /// <param name="filePath">Thr file path.</param>
        /// <param name="separator">The separeator.</param>
        public StreamSplitter(string filePath, string separator)
          : base(filePath)
        {
            _separator = separator;
            // Index of the last separator character, not its length. An empty separator leaves
            // this at -1 and the match index checks below never reach it.
            _separatorSize = _separator.Length - 1;
        }

        /// <summary>
        ///     Reads the next part to the splitter.
        /// </summary>
        /// <returns>The next part based on the separator value.</returns>
        public async Task<string> ReadNextAsync()
        {
            int read;
            do
            {
                var result = ProcessBuffer();
                if (result != null)
                {
                    return result;
                }

                read = await ReadIntoBufferAsync().ConfigureAwait(false);
            }
            while (read > 0);

            // At end of file a partial separator match was never appended, so it is restored as
            // ordinary text. Example: separator "--" and a file ending in "a-" yields "a-".
            if (_matchPosition > 0 && _matchPosition < _separator.Length)
            {
                _builder.Append(_separator, 0, _matchPosition);
                _matchPosition = 0;
            }

            // Returns null once the file is exhausted and nothing is pending, which marks the end
            // of the parts; text after the last separator is returned as a final part.
            var ret = _builder.Length > 0 ? _builder.ToString() : null;
            _builder.Clear();
            return ret;
        }

        /// <summary>
        ///     Reads the next part to the splitter.
        /// </summary>
        /// <returns>The next part based on the separator value.</returns>
        public string ReadNext()
        {
            do
            {
                var result = ProcessBuffer();
                if (result != null)
                {
                    return result;
                }
            }
            while (ReadIntoBuffer() > 0);

            if (_matchPosition > 0 && _matchPosition < _separator.Length)
            {
                _builder.Append(_separator, 0, _matchPosition);
                _matchPosition = 0;
            }

            var ret = _builder.Length > 0 ? _builder.ToString() : null;
            _builder.Clear();
            return ret;
        }

        private async Task<int> ReadIntoBufferAsync()
        {
            var read = await this.ReadBlockAsync(_buffer, 0, BufferSize).ConfigureAwait(false);
            _read = read;
            _position = 0;
            return _read;
        }

        private int ReadIntoBuffer()
        {
            _read = this.ReadBlock(_buffer, 0, BufferSize);
            _position = 0;
            return _read;
        }

        /// <summary>
        /// Scans from the saved position and returns a part as soon as a whole separator is
        /// matched, leaving the position just past it so the next call resumes there.
        /// </summary>
        private string ProcessBuffer()
        {
            for (var i = _position; i < _read; i++)
            {
                var c = _buffer[i];
                if (c == _separator[_matchPosition])
                {
                    if (_matchPosition == _separatorSize)
                    {
                        _matchPosition = 0;
                        var result = _builder.ToString();
                        _builder.Clear();
                        // Steps past the last separator character so it is not scanned again on
                        // the next call.
                        i++;
                        _position = i;
                        return result;
                    }

                    _matchPosition++;
                    continue;
                }

                // A broken match is appended as text and the current character is tested again as
                // the start of a new match. Example: separator "ab" over "aab" keeps the first
                // "a" as text and splits at the following "ab".
                if (_matchPosition > 0)
                {
                    _builder.Append(_separator, 0, _matchPosition);
                    _matchPosition = 0;
                    i--;
                    continue;
                }

                _builder.Append(c);
            }

            return null;
        }
    }
}
