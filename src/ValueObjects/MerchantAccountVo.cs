using LiteDB;

namespace DalbeVik.ValueObjects
{
    /// <summary>
    ///     A store account linked through OAuth. The DAO keeps both tokens encrypted on disk; an
    ///     instance always holds them in plain text.
    /// </summary>
    public class MerchantAccountVo
    {
        [BsonId]
        public string MerchantId { get; set; }

        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public int ExpiresIn { get; set; }
        public string Scope { get; set; }
        public string TokenType { get; set; }

        public override string ToString()
        {
            return $"{nameof(MerchantId)}: {MerchantId}, {nameof(ExpiresIn)}: {ExpiresIn}, {nameof(Scope)}: {Scope}, {nameof(TokenType)}: {TokenType}";
        }
    }
}
