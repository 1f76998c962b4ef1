"""Mailbox handler for Debian's aiosmtpd, the local mail server of ./start.sh (python3 -m aiosmtpd -c labmailbox.LabMailbox
<maildir>): keeps each message it receives in the maildir and takes any sign-in (the site always signs in with the
account of its e-mail setup; the real account of a provider cannot be had here)."""
from aiosmtpd.handlers import Mailbox
from aiosmtpd.smtp import MISSING, AuthResult


class LabMailbox(Mailbox):
    async def auth_LOGIN(self, server, args):
        if len(args) == 1 and await server.challenge_auth(server.AuthLoginUsernameChallenge) is MISSING:
            return AuthResult(success=False)
        return AuthResult(success=await server.challenge_auth(server.AuthLoginPasswordChallenge) is not MISSING)

    async def auth_PLAIN(self, server, args):
        return AuthResult(success=len(args) > 1 or await server.challenge_auth("") is not MISSING)
