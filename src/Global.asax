<%@ Application Inherits="Zendador.FlashCards.Website.Application" Language="C#" %>
