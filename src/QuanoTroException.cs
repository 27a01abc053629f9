/*
 * Carries the HTTP status and a separate server error code alongside the message; only the
 * three-argument constructor sets them.
 */
using System;

public class QuanoTroException : Exception {

    private int _errorCode;
    private int _httpCode;

    public QuanoTroException(string message, int httpCode, int errorCode)
        :base(message) {
            HttpCode = httpCode;
            ErrorCode = errorCode;
    }
    /// <summary>
    /// Both codes stay zero through these constructors.
    /// </summary>
    public QuanoTroException(string message) : base(message) { }
    public QuanoTroException(string message, System.Exception inner) : base(message, inner) { }

    public int ErrorCode { get { return _errorCode; } private set { _errorCode = value; } }

    public int HttpCode { get { return _httpCode; } private set { _httpCode = value; } }

}
