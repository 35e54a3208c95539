/*
 * Converts a ProWatch badge record into the platform's credential holder forms. The constructor
 * copies the badge fields, resolves the badge type ID to its description through the supplied type
 * list, and keeps an optional Base64 photo. ToACCredentialHolderSearchResult gives a light summary
 * with ID, name and badge type. ToACCredentialHolder also decodes the photo into a bitmap and
 * builds a property list that includes each listed custom badge field.
 */
using QualaRix.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using VideoOS.Platform.AccessControl.Plugin;

namespace QualaRix.Wrappers
{
    // Based on the Honeywell ProWatch model's PWBadge and accompanying types that are used with it
    internal class CredentialHolder
    {
        /// <summary>
        /// Each name here becomes a property on the full credential holder, even when the badge has
        /// no value for it.
        /// </summary>
        private static readonly string[] customBadgeFieldNames = ["BADGE_EYECOLOR"];
        public string ID { get; private set; }
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        /// <summary>
        /// Joins with one space without checking for nulls, so a missing first name yields a
        /// leading space, for example " Smith".
        /// </summary>
        public string Fullname => $"{FirstName} {LastName}";
        public string BadgeId { get; private set; }
        public string BadgeType { get; private set; }
        public DateTime IssueDate { get; private set; }
        public DateTime ExpireDate { get; private set; }
        public Dictionary<string, string> CustomBadgeFields { get; private set; }
        public string PhotoBlob { get; private set; }

        public CredentialHolder(PWBadge pwBadge, IEnumerable<PWBadgeType> pwBadgeTypes, string photoBlob = null)
        {
            // ID and BadgeId both come from BadgeID, so the platform's holder ID is the badge ID.
            ID = pwBadge.BadgeID;
            FirstName = pwBadge.FirstName;
            LastName = pwBadge.LastName;
            BadgeId = pwBadge.BadgeID;
            // A null type list or no matching ID leaves BadgeType null; with duplicate type IDs
            // the first match's description wins.
            BadgeType = pwBadgeTypes?.FirstOrDefault(bt => bt.BadgeTypeID == pwBadge.BadgeType)?.Description;
            IssueDate = pwBadge.IssueDate;
            ExpireDate = pwBadge.ExpireDate;
            CustomBadgeFields = pwBadge.CustomBadgeFields;
            PhotoBlob = photoBlob;
        }

        public ACCredentialHolderSearchResult ToACCredentialHolderSearchResult()
        {
            // The category array always holds one entry, which is null when the badge type was not
            // resolved.
            return new ACCredentialHolderSearchResult(ID, Fullname, [BadgeType]);
        }

        public ACCredentialHolder ToACCredentialHolder()
        {
            var image = ConvertBlobToBitmap(PhotoBlob);
            var properties = new List<ACProperty>
            {
                new ACProperty("Badge ID", BadgeId),
                new ACProperty("Name", Fullname),
                new ACProperty("First name", FirstName),
                new ACProperty("Last name", LastName),
                new ACProperty("Issue Date", IssueDate.ToString("F")),
                new ACProperty("Expire Date", ExpireDate.ToString("F")),
            };
            foreach (var customFieldName in customBadgeFieldNames)
            {
                // FirstOrDefault on a dictionary yields a default pair when the key is absent, so
                // a missing field or a null dictionary gives a null value.
                var customFieldValue = CustomBadgeFields?.FirstOrDefault(cf => cf.Key == customFieldName).Value;
                properties.Add(new ACProperty(customFieldName, customFieldValue));
            }
            return new ACCredentialHolder(ID, Fullname, [BadgeType], image, properties.ToArray());
        }

        private Bitmap ConvertBlobToBitmap(string photoBlob)
        {
            // Without a photo the holder simply has no image.
            if (string.IsNullOrEmpty(photoBlob)) return null; // Return null if the string is empty or null

            try
            {
                byte[] imageBytes = Convert.FromBase64String(photoBlob);
                using (var ms = new MemoryStream(imageBytes))
                {
                    using (var image = Image.FromStream(ms))
                    {
                        // Copying into a new Bitmap frees it from the stream, which GDI+ otherwise
                        // needs kept open for the image's lifetime and which the using blocks
                        // dispose.
                        return new Bitmap(image); // Ensure the 'using' block ends here after cloning
                    }
                }
            }
            catch (FormatException ex) // Specific exception for base64 format issues
            {
                // Raised when the string is not valid Base64; the error is logged with the
                // holder's ID and name and the method returns null.
                Logger.Instance.LogException(ex, $"Error converting base64 string to image for credential holder {ID} ({Fullname})");
            }
            catch (Exception ex) // Handle other potential exceptions
            {
                // Covers other failures, such as the ArgumentException Image.FromStream raises for
                // bytes that are not an image.
                Logger.Instance.LogException(ex, $"Error converting image for credential holder {ID} ({Fullname})");
            }
            return null; // Return null if there was an exception
        }
    }
}
