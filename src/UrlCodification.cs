
/// <summary>How a file downloader builds its request: a plain GET, or a signed Amazon S3 request.</summary>
public enum UrlCodification
{
	NONE,
	S3
}
