/*
 * Declares logging calls for messages and for request start, success and failure.
 */
using System;

interface IGALogger
{
	void log(String data);
	void logStartRequest(String url);
	void logSuccessfulRequest(String url);
	void logFailedRequest(String url, String error);
}
