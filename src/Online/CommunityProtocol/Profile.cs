using UnityEngine;
using System;

namespace Com.BRATEVEL.UnityLib.Community
{
    /// <summary>
    /// An opponent's per-game data plus their win and loss counts.
    /// </summary>
    public class OpponentGameProfile
    {
        public JSONObject GameData { get; private set; }
        public int Wins { get; private set; }
        public int Losses { get; private set; }

        public OpponentGameProfile(JSONObject gameData, int numWins, int numLosses)
        {
            this.GameData = gameData;
            this.Wins = numWins;
            this.Losses = numLosses;
        }

        /// <summary>
        /// If the JSON is null or NULL-typed, GameData stays null and Wins and Losses stay 0.
        /// </summary>
        public OpponentGameProfile(JSONObject jGameData)
        {
            this.Deserialize(jGameData);
        }

        public void Deserialize(JSONObject jGameProfile)
        {
            if (jGameProfile == null) { Debug.LogError("Cannot deserialize profile, because the provided JSONObject is null!"); return; }
            if (jGameProfile.type == JSONObject.Type.NULL) { Debug.LogError("Cannot deserialize profile, because the type of the provided JSONObject is unknown!"); return; }

            if (jGameProfile.HasField(BRATEVELCommunityServerConstants.PROFILE_GAME_DATA_LIST_PARAM))
            {
                // Game data is stored as a JSONObject and not interpreted here.
                this.GameData = jGameProfile.GetField(BRATEVELCommunityServerConstants.PROFILE_GAME_DATA_LIST_PARAM);
            }
            if (jGameProfile.HasField(BRATEVELCommunityServerConstants.CHALLENGES_WON))
            {
                double wins = JSONObject.GetNumber(jGameProfile.GetField(BRATEVELCommunityServerConstants.CHALLENGES_WON));
                // The cast truncates toward zero, so 3.9 becomes 3.
                this.Wins = (int)wins;
            }
            if (jGameProfile.HasField(BRATEVELCommunityServerConstants.CHALLENGES_LOST))
            {
                double losses = JSONObject.GetNumber(jGameProfile.GetField(BRATEVELCommunityServerConstants.CHALLENGES_LOST));
                this.Losses = (int)losses;
            }
        }

        public JSONObject Serialize()
        {
            JSONObject profile = new JSONObject(JSONObject.Type.OBJECT);
            if (this.GameData != null) { profile.AddField(BRATEVELCommunityServerConstants.GAME_DATA_PARAM, this.GameData); }
            // Wins and losses are always written, even when they are 0.
            profile.AddField(BRATEVELCommunityServerConstants.CHALLENGES_WON, this.Wins);
            profile.AddField(BRATEVELCommunityServerConstants.CHALLENGES_LOST, this.Losses);
            return profile;
        }

    }

    /// <summary>
    /// Player account data exchanged with the community server.
    /// </summary>
    public class Profile : JSONSerializable
    {

        /// <summary>
        /// Constructs a new profile object on the client-side (not from the server).
        /// </summary>
        /// <param name="user">The username.</param>
        /// <param name="facebookId">The username of this player's Facebook account.</param>
        /// <param name="email">The player's email account</param>
        public Profile(string user, string facebookId, string email)
        {
            UserId = user;
            FBId = facebookId;
            Email = email;

            // The client-side constructor sets optional fields to empty strings, not null, so
            // Serialize emits every one of them. The JSON constructor leaves absent fields null,
            // and Serialize then omits them.
            RealName = String.Empty;
            Language = String.Empty;
            Gender = String.Empty;
            Age = String.Empty;
            Location = String.Empty;

            IsSubscribedToNewsletter = false;
        }

        /// <summary>
        /// Fields absent from the JSON stay null, and the newsletter flag stays false.
        /// </summary>
        public Profile(JSONObject profileData)
        {
            Deserialize(profileData);
        }

        /// <summary>
        /// Gets the FB identifier.
        /// </summary>
        /// <value>
        /// The FB identifier.
        /// </value>
        public string FBId { get; private set; }

        /// <summary>
        /// Gets or sets the user identifier.
        /// </summary>
        /// <value>
        /// The user identifier.
        /// </value>
        public string UserId { get; set; }

        /// <summary>
        /// Gets the real name.
        /// </summary>
        /// <value>
        /// The real name.
        /// </value>
        public string RealName { get; private set; }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>
        /// The email.
        /// </value>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is subscribed to newsletter.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is subscribed to newsletter; otherwise, <c>false</c>.
        /// </value>
        public bool IsSubscribedToNewsletter { get; set; }


        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the age.
        /// </summary>
        /// <value>
        /// The age.
        /// </value>
        public string Age { get; set; }

        /// <summary>
        /// Gets or sets the gender.
        /// </summary>
        /// <value>
        /// The gender.
        /// </value>
        public string Gender { get; set; }

        /// <summary>
        /// Gets or sets the language.
        /// </summary>
        /// <value>
        /// The language.
        /// </value>
        public string Language { get; set; }

        /// <summary>
        /// Deserializes the specified json profile.
        /// </summary>
        /// <param name="jProfile">The json profile.</param>
        public void Deserialize(JSONObject jProfile)
        {
            // Null or NULL-typed input logs an error and leaves all properties unchanged. A
            // missing field keeps its previous value.
            if (jProfile == null) { Debug.LogError("Cannot deserialize profile, because the provided JSONObject is null!"); return; }
            if (jProfile.type == JSONObject.Type.NULL) { Debug.LogError("Cannot deserialize profile, because the type of the provided JSONObject is unknown!"); return; }

            if (jProfile.HasField(BRATEVELCommunityServerConstants.FB_ID_PARAM)) { this.FBId = JSONObject.GetString(jProfile.GetField(BRATEVELCommunityServerConstants.FB_ID_PARAM)); }
            if (jProfile.HasField(BRATEVELCommunityServerConstants.REALNAME_PARAM)) { this.RealName = JSONObject.GetString(jProfile.GetField(BRATEVELCommunityServerConstants.REALNAME_PARAM)); }
            if (jProfile.HasField(BRATEVELCommunityServerConstants.USERNAME_PARAM)) { this.UserId = JSONObject.GetString(jProfile.GetField(BRATEVELCommunityServerConstants.USERNAME_PARAM)); }
            if (jProfile.HasField(BRATEVELCommunityServerConstants.EMAIL_PARAM)) { this.Email = JSONObject.GetString(jProfile.GetField(BRATEVELCommunityServerConstants.EMAIL_PARAM)); }
            // Only the number exactly 1 means subscribed. 0, 2 or any other number gives false.
            if (jProfile.HasField(BRATEVELCommunityServerConstants.NEWSLETTER_PARAM)) { bool isSubscribed = (JSONObject.GetNumber(jProfile.GetField(BRATEVELCommunityServerConstants.NEWSLETTER_PARAM)) == 1d); IsSubscribedToNewsletter = isSubscribed; }
            if (jProfile.HasField(BRATEVELCommunityServerConstants.AGE_PARAM)) { this.Age = JSONObject.GetString(jProfile.GetField(BRATEVELCommunityServerConstants.AGE_PARAM)); }
            if (jProfile.HasField(BRATEVELCommunityServerConstants.GENDER_PARAM)) { this.Gender = JSONObject.GetString(jProfile.GetField(BRATEVELCommunityServerConstants.GENDER_PARAM)); }
            if (jProfile.HasField(BRATEVELCommunityServerConstants.LANGUAGE_PARAM)) { this.Language = JSONObject.GetString(jProfile.GetField(BRATEVELCommunityServerConstants.LANGUAGE_PARAM)); }
            if (jProfile.HasField(BRATEVELCommunityServerConstants.LOCATION_PARAM)) { this.Location = JSONObject.GetString(jProfile.GetField(BRATEVELCommunityServerConstants.LOCATION_PARAM)); }
        }

        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <returns></returns>
        public JSONObject Serialize()
        {
            // UserId is not part of the output. Null fields are skipped, except the newsletter
            // flag.
            JSONObject jProfileProperties = new JSONObject(JSONObject.Type.OBJECT);
            if (this.FBId != null) { jProfileProperties.AddField(BRATEVELCommunityServerConstants.FB_ID_PARAM, this.FBId); }
            if (this.Email != null) { jProfileProperties.AddField(BRATEVELCommunityServerConstants.EMAIL_PARAM, this.Email); }
            if (this.Location != null) { jProfileProperties.AddField(BRATEVELCommunityServerConstants.LOCATION_PARAM, this.Location); }
            if (this.Age != null) { jProfileProperties.AddField(BRATEVELCommunityServerConstants.AGE_PARAM, this.Age); }
            if (this.Gender != null) { jProfileProperties.AddField(BRATEVELCommunityServerConstants.GENDER_PARAM, this.Gender); }
            if (this.Language != null) { jProfileProperties.AddField(BRATEVELCommunityServerConstants.LANGUAGE_PARAM, this.Language); }
            if (this.RealName != null) { jProfileProperties.AddField(BRATEVELCommunityServerConstants.REALNAME_PARAM, this.RealName); }
            // The newsletter flag is always written, as the string "1" or "0".
            jProfileProperties.AddField(BRATEVELCommunityServerConstants.NEWSLETTER_PARAM, this.IsSubscribedToNewsletter ? "1" : "0");

            return jProfileProperties;
        }
    }
}
