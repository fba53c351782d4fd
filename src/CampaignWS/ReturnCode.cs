namespace Arkanoid.CampaignWS {
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://games.example/Arkanoid/")]
    public enum ReturnCode {
        
        /// <remarks/>
        OK,
        
        /// <remarks/>
        InvalidGamePassword,
        
        /// <remarks/>
        InvalidUserPassword,
        
        /// <remarks/>
        UnknownUser,
        
        /// <remarks/>
        NoScoreAvailable,
        
        /// <remarks/>
        NewScoreTooLow,
        
        /// <remarks/>
        OldVersion,
        
        /// <remarks/>
        UnknownCampaign,
        
        /// <remarks/>
        Cheater,
        
        /// <remarks/>
        LevelFromOtherUserExists,
        
        /// <remarks/>
        LevelsMissingInCampaign,
    }
}
