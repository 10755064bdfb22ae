/*
 * Licensing activation entity holding an id, a content string and an algorithm name, of which only
 * the content can change after construction. Instances come only from the nested Factory, built
 * either from raw values or from an ActivationSnapshot. GetSnapshot copies the same three values
 * back into a flat snapshot, so CreateFrom and GetSnapshot round-trip an activation unchanged.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Licensing;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Licensing.Model
{
    public class Activation
    {
        private EntityId id;
        private string content;
        private string algorithm;

        /// <summary>
        /// Private, so every instance goes through Factory; the arguments are stored without any
        /// checks.
        /// </summary>
        private Activation(EntityId Id,string Content, string Algorithm)
        {
            this.id = Id;
            this.content = Content;
            this.algorithm = Algorithm;
        }

        public EntityId Id { get { return this.id; } }

        public string Content { get { return this.content; } }

        /// <summary>
        /// No checks: null or empty content is stored as given and shows up in the next snapshot.
        /// </summary>
        public void SetContent(string newContent) { this.content = newContent; }

        public string Algorithm { get { return this.algorithm; } }

        public ActivationSnapshot GetSnapshot()
        {
           return new ActivationSnapshot()
            {
                Id = this.id,
                Content = this.content,
                Algorithm = this.algorithm
            };
        }

        public static class Factory
        {
            public static Activation Create(EntityId Id,string content, string algorithm)
            {
                var entity = new Activation(Id,content,algorithm);

                return entity;
            }
            public static Activation CreateFrom(ActivationSnapshot snapshot)
            {
                // Only the snapshot itself is checked for null; null fields inside it are copied
                // in as they are.
                if (snapshot == null) { throw new ArgumentNullException(nameof(snapshot)); }

                return new Activation(snapshot.Id,
                    snapshot.Content,
                    snapshot.Algorithm);
            }
        }
    }
}
